/*
 * Shows a scrolling list of files for saving, loading or deleting sketches, or for loading
 * tutorials, and asks for confirmation before acting on any row. It also provides a vertical
 * slider that sets the transpose of one matrix cell. The fileList constructor copies entries from
 * FileAccess into the static file list and builds a ListPanel whose creator and updater draw one
 * row per entry. A row tap, or a typed save name, opens a messageBox carrying an action ID and a
 * row index, and its Ok branch does the file or matrix work. fileList state is static, so building
 * a menu replaces the previous menu's data, and close() tears down whichever menu is current.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.UI;


namespace MusicMatrix
{

	/// <summary>
	/// Confirmation dialog whose Ok action is chosen by ID; callers must set file, lPanel and index
	/// before create, because the callback reads them.
	/// </summary>
	public class messageBox
	{
		 /// <summary>
		 /// IDs such as "SAVED" and "ERROR" match no branch in the callback, so Ok on those dialogs
		 /// only runs the shared cleanup.
		 /// </summary>
		 public string ID;
		 public MessageDialog mBoxWidget;
		/// <summary>
		/// Receives the same list object as fileList.file, so RemoveAt in the DELETE branch also
		/// shrinks the list the panel's updater reads.
		/// </summary>
		public  List<FileAccess.fileData> file;
		 public ListPanel lPanel;
		 public int index;

		public void create(string title, string message, Sce.PlayStation.HighLevel.UI.MessageDialogStyle style, string messageID)
		{
			jConsole.WriteLine("Create MessageBox");
			// Stays true until the callback's cleanup runs, whichever button was pressed.
			Globals.messageBox = true;
			ID = messageID;
			mBoxWidget = new MessageDialog();
			mBoxWidget.CustomBackgroundColor	= new UIColor(0.0f, 1, 0.0f, 1.0f);
			mBoxWidget.BackgroundFilterColor	= new UIColor(0.0f, 0.0f, 0.0f, 0.9f);
			mBoxWidget.Title			= title;
			mBoxWidget.Message			= message;
			mBoxWidget.Style			= style;
			mBoxWidget.ButtonPressed		+= messageBoxCallback;
			mBoxWidget.Show();
			
			
		}
		
		
		//---
	    public void messageBoxCallback (object sender, Sce.PlayStation.HighLevel.UI.MessageDialogButtonEventArgs e)
     	{
			// The result is compared by its enum name, so Cancel or any other button skips every
			// action and goes straight to the cleanup.
			string result = e.Result.ToString();
			if (result == "Ok")
			{
				if (ID == "SAVE")
				{
					// Index 0 is the "(new file)" row that fileList inserts for SAVE: it is saved
					// under the typed Globals.saveFileName with the generated path. Other rows are
					// overwritten and keep their existing title and path.
					if (index == 0)
					{
						LoadSave.createSaveData( Globals.saveFileName, Globals.playInfo.dataToSave.livePlay, Globals.fileMenu.getFileName(0));
						FileAccess.sketchFileInfo.init();
						Globals.fileMenu.close( ref Globals.playInfo.UIScene );
					}
					else
					{
						jConsole.WriteLine("SAVE DATA: " + file[index].fileName );
						LoadSave.createSaveData( file[index].title, Globals.playInfo.dataToSave.livePlay, file[index].fileName);
						FileAccess.sketchFileInfo.init();
						Globals.fileMenu.close( ref Globals.playInfo.UIScene );
					}
					// Reuses this instance with ID "SAVED". The return skips the cleanup, so
					// Globals.messageBox stays true while "File Saved" is shown, and that dialog's
					// Ok clears it.
					create("File Saved", "", MessageDialogStyle.Ok, "SAVED");
					return;
				}
				else if (ID == "LOAD")
				{
					
					jConsole.WriteLine("LOAD DATA: " + file[index].fileName );
					// Nothing is loaded here; the path is only placed in Globals.requestMatrixLoad
					// before the menu closes.
					Globals.requestMatrixLoad = file[index].fileName;
					Globals.fileMenu.close( ref Globals.playInfo.UIScene );				
					
				}
				else if (ID == "LOADTUTORIAL")
				{
					
					tutorial.requestTutorialLoad = file[index].fileName;
					Globals.fileMenu.close( ref Globals.playInfo.UIScene );				
					
				}
				else if (ID == "DELETE")
				{
					
					jConsole.WriteLine("DELETE FILE: " + file[index].fileName );
					System.IO.File.Delete( file[index].fileName );
					// The section count and the list are both reduced before UpdateItems, so the
					// panel never asks for an index past the end of file.
					lPanel.Sections[0].ItemCount -= 1;
					file.RemoveAt(index);
					FileAccess.sketchFileInfo.init();
					lPanel.UpdateItems();
					
				}
				else if (ID == "CLEAR")
				{
					
					jConsole.WriteLine("CLEAR MATRIX: " + index);
					// For CLEAR and PASTE, index is a cell position in livePlayCellList, not a row
					// of the file list.
					MatrixInfo m = Globals.playInfo.dataToSave.livePlay.livePlayCellList[index];
					m.clearArray();
				}
                                else if (ID == "PASTE")
                                {
					LoadSave.pasteMatrix2(Globals.playInfo.dataToSave.livePlay.livePlayCellList[index], Globals.copyPasteMatrixData);                               
                                }
                                else if (ID == "NEW")
                                {
                                      Globals.resetAll();
                                      Globals.optionsMenu.close( ref Globals.playInfo.UIScene );
                                }



			}
			
			
			// Drops touch data gathered while the dialog was up.
			Globals.playInfo.touchDataList.Clear();
			Globals.messageBox = false;
			
		}

	}


// ----------
	
public class fileList
{
	 /// <summary>
	 /// Root overlay of the open menu; null means no menu is open, which close() checks.
	 /// </summary>
	 public static Panel background = null;
	public static PopupListItemCollection popItem;
	public static PopupList popList;
	public static ListPanelItem lItem;
	public static ListPanel lPanel;
	public  static Panel panel;
	public  static UIColor buttonColour;
	/// <summary>
	/// processID of the most recent constructor call; row creation and row updates branch on it.
	/// </summary>
	public static string fileProcessType;
	public static ListSectionCollection section;
	/// <summary>
	/// Rebuilt on every construction. In SAVE mode, entry 0 is the not-yet-written new file.
	/// </summary>
	public static  List<FileAccess.fileData> file;
	/// <summary>
	/// Becomes true only once a non-empty name of at most 20 characters has been typed; it gates
	/// taps on SAVE row 0.
	/// </summary>
	public static bool OKToSave = false;

	//---
	public string getFileName(int index )
	{
		
		// Throws if index is outside the current list.
		return file[index].fileName;
	}


	//---
	public fileList( ref Scene UIScene, string processTitle, string processID , UIColor colr)
	{
		jConsole.WriteLine("Create File List Widget");

		// Resetting these statics here discards the previous menu's list and save permission.
		file = new List<FileAccess.fileData>();
		OKToSave = false;
		int i;
//------------

	if (processID != "LOADTUTORIAL")
	{

		for (i = 0; i < FileAccess.sketchFileInfo.file.Count; i++)
		{
			// && binds tighter than ||, so DELETE lists only files flagged deletable, while every
			// other mode lists all sketch files.
			if (processID == "DELETE" && FileAccess.sketchFileInfo.file[i].deletableFlag || processID != "DELETE")
			{
				FileAccess.fileData f = new FileAccess.fileData();
				f.fileName = FileAccess.sketchFileInfo.file[i].fileName;
				f.lastWrite = FileAccess.sketchFileInfo.file[i].lastWrite;
				f.title = FileAccess.sketchFileInfo.file[i].title;
				file.Add(f);
			}
			else
			{
				jConsole.WriteLine("file is not deletable:" + FileAccess.sketchFileInfo.file[i].fileName );
			}
		}
	}
	else
	{
		// Tutorial entries copy info, but not lastWrite.
		for (i = 0; i < FileAccess.tutorialFileInfo.file.Count; i++)
		{
			FileAccess.fileData f = new FileAccess.fileData();
			f.fileName = FileAccess.tutorialFileInfo.file[i].fileName;
			f.title = FileAccess.tutorialFileInfo.file[i].title;
			f.info = FileAccess.tutorialFileInfo.file[i].info;
			file.Add(f);
		}

	}		


		if (processID == "SAVE")
		{

			// Five-digit, zero-padded prefix; for example, Globals.fileIndex 42 gives "00042".
			string fileNo = Globals.fileIndex.ToString("00000");
			string tempFileName = "";
			bool tempFileNameCollision = false;
			do
			{
				tempFileNameCollision = false;
				// Compares base names against every listed file and generates again while any of
				// them matches.
				tempFileName = FileAccess.GenerateFileName( Globals.SaveRootFolder + "/UserData/" + fileNo + "_Trellis");
				string baseTempFileName = System.IO.Path.GetFileName( tempFileName ); 
				jConsole.WriteLine("Unique filename:" + baseTempFileName);

				for (i = 0; i < file.Count; i++)
				{
					string temp = System.IO.Path.GetFileName( file[i].fileName );
					jConsole.WriteLine("compare:" + temp);
					if (temp == baseTempFileName)
					{
						tempFileNameCollision = true;
					}
				}

			}
			while (tempFileNameCollision);

			//  inserts new file title at beginning of file list array

			FileAccess.fileData newFile = new FileAccess.fileData();
			newFile.fileName = tempFileName;
			newFile.lastWrite = "(new file)";
			newFile.title = "(new file)";
			// Inserted after the collision loop, so the new entry is never compared with itself
			// and always occupies row 0.
			file.Insert( 0 , newFile );

		}

//----------
		ListSectionCollection section = new ListSectionCollection();
		// A single section sized to file.Count; this count must move in step with the list, as the
		// DELETE branch does.
		section.Add(new ListSection("Section1", file.Count) );
		fileList.section = section;

		fileProcessType = processID;
		buttonColour = colr;
		
		background= new Panel();
		// Transparent full-screen overlay, shifted 115 pixels right.
		background.SetPosition( 115, 0 );
		background.Width =  Globals.actualScreenWidth;
		background.Height = Globals.actualScreenHeight;
		background.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.0f);
		UIScene.RootWidget.AddChildLast( background );


		//-----
		float width = Globals.actualScreenWidth*0.55f;
		// The title band takes 10% of the screen height; the list fills the remaining height below
		// it, minus a 10-pixel margin.
		float filenameHeight = Globals.actualScreenHeight*0.1f;	
		float height = Globals.actualScreenHeight*1.0f;
		float X = 0.0f;
		float Y = 0.0f;
						
		panel = new Panel();
		panel.SetPosition( X, Y );
		panel.Width = width;
		panel.Height = height;
		panel.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.3f);
		background.AddChildLast( panel );
						
		Label title = new Label();
		title.SetPosition( 0, 0 );
		title.Width = width;
		title.Height = filenameHeight;
		title.Text = processTitle;
		title.Font = JPGraphics.JPFont_Letters;
		title.TextColor = new UIColor(0.0f, 0.5f, 1.0f, 1.0f);
		title.HorizontalAlignment = HorizontalAlignment.Center;
		panel.AddChildLast( title );
		
		lPanel = new ListPanel();
		lItem = new ListPanelItem();
		// Name is forwarded to each row as processType, but rows choose their handler from the
		// static fileProcessType set above.
		lPanel.Name = processID;
		lPanel.ScrollBarVisibility = ScrollBarVisibility.ScrollingVisible;
		lPanel.BackgroundColor =new UIColor( 0.0f, 0.0f, 0.0f,1.0f);
		lPanel.Width = width-20;
		lPanel.Height = height-10-filenameHeight;
		lPanel.SetPosition( 10,filenameHeight);
		// The creator builds empty row widgets; the updater fills each one from file by
		// item.Index.
		lPanel.SetListItemCreator(new ListItemCreator(ListItemCreator));
		lPanel.SetListItemUpdater(new ListItemUpdater(ListItemUpdater));
		lPanel.Sections = section;
		lPanel.TouchEventReceived += listPanelReceive;
		lPanel.ShowSection = false;
		lPanel.ShowItemBorder = true;
		lPanel.Visible = true;

		lPanel.UpdateItems();


		panel.AddChildLast(lPanel);

		float effectDuration = 500.0f;
		FadeInEffect eff = new FadeInEffect( lPanel, effectDuration);
		eff.Start();

		eff = new FadeInEffect( background, effectDuration);
		eff.Start();

		eff = new FadeInEffect( panel, effectDuration);
		eff.Start();

	}



	//---
	public void close( ref Scene UIScene)
	{	
		// The null check makes repeated calls harmless; because background is static, any instance
		// closes the current menu.
		if (background != null)
		{
			UIScene.RootWidget.RemoveChild(background);
			Globals.playInfo.touchDataList.Clear();
			Globals.fileMenu = null;
			background = null;
		}
	}
	
	//---

	 private class MyListPanelItem : ListPanelItem
	{
	private const float margin = 5.0f;
	private Label label1;
	public Label label2;
	public  EditableText text;
        public  Button[] imageButton;
	
		/// <summary>
		/// label1 is added before the full-row button, while label2 and the text field are added
		/// after it, so those two sit above the button. They stay hidden until the updater shows
		/// them on SAVE row 0.
		/// </summary>
		public MyListPanelItem(float itemWidth, float itemHeight, string processType )
		{
		
			Width	= itemWidth;
			Height	= itemHeight;
		
			imageButton = new Button[3];
		
			label1 = new Label();
			label1.X				= 5;
			label1.Y				= -11;
			label1.Width				= itemWidth;
			label1.Height				= itemHeight-10;
			label1.HorizontalAlignment		= HorizontalAlignment.Left;
			AddChildLast( label1 );	
		
			imageButton[0] = new Button();
			imageButton[0].Text					= "";
			imageButton[0].X 					= 0;
			imageButton[0].Y 					= 0;
			imageButton[0].Width 				= itemWidth;
			imageButton[0].Height 				= itemHeight;
			imageButton[0].Style 				= ButtonStyle.Default;
			imageButton[0].BackgroundFilterColor = new UIColor(1.0f, 1.0f, 1.0f, 0.8f);
			imageButton[0].VerticalAlignment	= VerticalAlignment.Middle;

			label2 = new Label();
			label2.HorizontalAlignment				= HorizontalAlignment.Right;
			label2.X 				= 0;
			label2.Y 				= itemHeight - itemHeight*0.4f;
			label2.Width 			= itemWidth*0.2f;
			label2.Height 			= itemHeight*0.3f;
			label2.Font				= JPGraphics.JPFont_Letters;
			label2.Text 			= "name";
			label2.Visible 			= false;
			AddChildLast( label2 );
	
			
			// Exactly one tap handler is attached, chosen by mode; a mode outside these four
			// leaves the row button without an action.
			if (fileProcessType == "DELETE")
			{
				imageButton[0].ButtonAction	+= fileButtonDELETE_EventHandler;	
			}
			else if (fileProcessType == "LOAD")
			{
				imageButton[0].ButtonAction	+= fileButtonLOAD_EventHandler;		
			}
			else if (fileProcessType == "SAVE")
			{
				imageButton[0].ButtonAction	+= fileButtonSAVE_EventHandler;		
			}
			else if (fileProcessType == "LOADTUTORIAL")
			{
				imageButton[0].ButtonAction	+= fileButtonLOADTUTORIAL_EventHandler;		
			}


			AddChildLast( imageButton[0] );
			

			text = new EditableText();
			text.HorizontalAlignment 		= HorizontalAlignment.Right;
			text.Y 					= itemHeight - itemHeight*0.4f;
			text.X 					= itemWidth - itemWidth*0.7f;
			text.Width 				= itemWidth*0.65f;
			text.Height 			= itemHeight*0.3f;
			text.Text				= "Enter Filename";
			text.Visible 			= false;
			// Every edit runs the name check in textChanged_Callback.
			text.TextChanged += textChanged_Callback;
			AddChildLast( text );
		}
		public string Text1
		{
		get
		{
			return label1.Text;
		}
		set
		{
			label1.Text = value;
		}
		}
		public string Text2
		{
		get
		{
			return label2.Text;
		}
		set
		{
			label2.Text = value;
		}
		}
	}
	

	public void ListItemUpdater(ListPanelItem item)
	{
		if (item is MyListPanelItem)
		{
			MyListPanelItem listItem = item as MyListPanelItem;
			// The first colour channel alternates to stripe the rows: Index 2 gives 0.82, while
			// Index 3 gives 0.82*(1-0.55) = 0.369. The branches below override this default for
			// each known mode.
			listItem.BackgroundColor = new UIColor(0.82f*(1.0f-0.55f*(item.Index % 2)), 0.92f, 0.12f, 1.0f);

			if (fileProcessType == "DELETE")
			{
				listItem.BackgroundColor = new UIColor(0.82f*(1.0f-0.55f*(item.Index % 2)), 0.12f, 0.12f, 1.0f);
			}
			else if (fileProcessType == "LOAD")
			{
				listItem.BackgroundColor = new UIColor(0.12f, 0.12f, 0.82f*(1.0f-0.55f*(item.Index % 2)), 1.0f);
			}
			else if (fileProcessType == "SAVE")
			{
				listItem.BackgroundColor = new UIColor(0.12f, 0.12f, 0.82f*(1.0f-0.55f*(item.Index % 2)), 1.0f);
				
				
				// Only the new-file row shows the name field. Other rows hide both widgets
				// explicitly, so a row's look depends only on its current Index.
				if (item.Index ==0)
				{
					listItem.imageButton[0].VerticalAlignment	= VerticalAlignment.Top;
					listItem.text.Visible = true;
					listItem.label2.Visible = true;
				}
				else
				{
					listItem.imageButton[0].VerticalAlignment	= VerticalAlignment.Middle;
					listItem.text.Visible = false;
					listItem.label2.Visible = false;
				}
				
			}
			else if (fileProcessType == "LOADTUTORIAL")
			{
				listItem.BackgroundColor = new UIColor(0.12f, 0.82f*(1.0f-0.55f*(item.Index % 2)), 0.82f, 1.0f);
			}


			// Row numbers are shown starting from 1.
			listItem.Text1 = (1+item.Index).ToString();
	
			listItem.imageButton[0].Text =  "\n" + file[item.Index].title;

	
			// The row index travels in the button's Name as text; the tap handlers parse it back
			// with Convert.ToInt32 to index file.
			listItem.imageButton[0].Name =  item.Index.ToString();
		
		}
	}
	
	// List item creator
	public static ListPanelItem ListItemCreator()
	{
		// Each row is 1/4.5 of the panel height, so about four and a half rows are visible at
		// once.
		return new MyListPanelItem(lPanel.Width, lPanel.Height/4.5f, lPanel.Name);
	}

	// ---


    public static void listPanelTouch(object sender, TouchEventArgs e)
     {
		jConsole.WriteLine("hit");
	}

    public static void listPanelReceive(object sender, TouchEventArgs e)
     {
		Globals.playInfo.touchDataList.Clear();
 	}
	
	//---
    public static void textChanged_Callback(object sender, TextChangedEventArgs e)
    {
	    EditableText w = sender as EditableText;

		// The old text is restored with the handler detached, so the restore does not re-enter
		// this callback. The error dialog uses ID "ERROR", which the Ok branch ignores.
		if (e.NewText.Length > 20)
		{
			// cancel with error
			w.TextChanged -= textChanged_Callback;
			w.Text = e.OldText;
			w.TextChanged += textChanged_Callback;

			messageBox mbox = new messageBox();

			mbox.lPanel = lPanel;
			mbox.file = file;
			mbox.index = 0;
			mbox.create("Error", "File name is too long:\n\nName:" + e.NewText + "\n\nIt must be 20 characters or less", Sce.PlayStation.HighLevel.UI.MessageDialogStyle.Ok, "ERROR");


		}
		else if (w.Text.Length > 0)
		{
			// Any accepted non-empty name immediately prompts a save of row 0, and Ok runs the
			// messageBox SAVE branch with index 0.
			OKToSave = true;

			Globals.saveFileName = w.Text;

			messageBox mbox = new messageBox();
			mbox.lPanel = lPanel;
			mbox.file = file;
			mbox.index = 0;
			mbox.create("Save", "Save new file?\n\nName:" + e.NewText, Sce.PlayStation.HighLevel.UI.MessageDialogStyle.OkCancel, "SAVE");
		}
		else if (w.Text.Length == 0)
		{
			// The placeholder is restored with the handler detached, so "Enter Filename" is never
			// taken as a name.
			w.TextChanged -= textChanged_Callback;
			w.Text = "Enter Filename";
			w.TextChanged += textChanged_Callback;
			OKToSave = false;
		}
		
    }
	
	//---
 	public static void fileButtonSAVE_EventHandler(object sender, TouchEventArgs e)
    	{
		Button w = sender as Button;
		int i = System.Convert.ToInt32( w.Name );
		
		// Taps on the new-file row do nothing until a valid name has been typed.
		if (i == 0 && !OKToSave) { return; }

		Globals.playInfo.touchDataList.Clear();

		jConsole.WriteLine("Save Filename: " + file[i].fileName);

		messageBox mbox = new messageBox();
		mbox.lPanel = lPanel;
		mbox.file = file;
		mbox.index = i;

		// Existing rows ask to overwrite; row 0 shows the typed name.
		if (i != 0)
			mbox.create("Save", "Overwrite file?", Sce.PlayStation.HighLevel.UI.MessageDialogStyle.OkCancel, "SAVE");
		else
			mbox.create("Save", "Save new file?\n\nName:" + Globals.saveFileName, Sce.PlayStation.HighLevel.UI.MessageDialogStyle.OkCancel, "SAVE");
	}
	//---
    	public static void fileButtonLOADTUTORIAL_EventHandler(object sender, TouchEventArgs e)
     	{
		Globals.playInfo.touchDataList.Clear();
		Button w = sender as Button;
		int i = System.Convert.ToInt32( w.Name );

		jConsole.WriteLine("Load Filename: " + file[i].fileName);

		messageBox mbox = new messageBox();

		mbox.lPanel = lPanel;
		mbox.file = file;
		mbox.index = i;
		mbox.create("Load", "Load Tutorial file?", Sce.PlayStation.HighLevel.UI.MessageDialogStyle.OkCancel, "LOADTUTORIAL");
		 
	}
	// ---
    	public static void fileButtonLOAD_EventHandler(object sender, TouchEventArgs e)
     	{
		Globals.playInfo.touchDataList.Clear();
		Button w = sender as Button;
		int i = System.Convert.ToInt32( w.Name );

		jConsole.WriteLine("Load Filename: " + file[i].fileName);

		messageBox mbox = new messageBox();

		mbox.lPanel = lPanel;
		mbox.file = file;
		mbox.index = i;
		mbox.create("Load", "Load file?", Sce.PlayStation.HighLevel.UI.MessageDialogStyle.OkCancel, "LOAD");
		 
	}
	// ---
	public static int cnt = 0;
    	public static void fileButtonDELETE_EventHandler(object sender, TouchEventArgs e)
     	{
		Globals.playInfo.touchDataList.Clear();
		Button w = sender as Button;
		int i = System.Convert.ToInt32( w.Name );
		
		jConsole.WriteLine("Delete: Filename: " + file[i].fileName);

		messageBox mbox = new messageBox();
		
		mbox.lPanel = lPanel;
		mbox.file = file;
		mbox.index = i;
		mbox.create("Delete", "Delete file?", Sce.PlayStation.HighLevel.UI.MessageDialogStyle.OkCancel, "DELETE");

	}



}

	/// <summary>
	/// Vertical slider that sets transpose for the cell at Globals.playInfo.editMatrixIndex, in the
	/// range -24 to +12.
	/// </summary>
	public class transposeSlider
	{
		public static Panel panel;
		public static Slider slider;

		public void close( ref Scene UIScene)
		{	
		// The null check makes a second close harmless.
		if (panel != null)
		{
			UIScene.RootWidget.RemoveChild(panel);
			panel = null;
		}
		}


		public transposeSlider(ref Scene UIScene, string processTitle, string processID, UIColor colr, int xOffset, int yOffset, int width, int height, int backX, int backY, int backWidth, int backHeight)
		{

		panel = new Panel();
		panel.SetPosition( backX, backY );
		panel.Width = width*2 + xOffset;
		panel.Height = height + yOffset;
		panel.BackgroundColor = new UIColor(0.6f, 0.0f, 0.0f, 0.0f);
		UIScene.RootWidget.AddChildLast( panel );

		slider = new Slider();
		slider.SetPosition( xOffset, yOffset);
		slider.Orientation = SliderOrientation.Vertical;
		slider.Width = width;
		slider.Height = height;
		slider.FillValue = true;
		slider.MinValue = -24;
		slider.MaxValue = 12;
		MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
		// Starts at the current transpose of the cell being edited.
		slider.Value = mi.transpose;
		// ValueChanging fires during the drag, so the cell is updated live, not only on release.
		slider.ValueChanging += updateSlider;					
		panel.AddChildLast	( slider );	
		

		float effectDuration = 500.0f;
		FadeInEffect eff = new FadeInEffect( panel, effectDuration);
		eff.Start();

		eff = new FadeInEffect( slider, effectDuration);
		eff.Start();

		}

		public static void updateSlider(object sender, SliderValueChangeEventArgs e)
      {
		Globals.playInfo.touchDataList.Clear();
		Slider s = sender as Slider;
		MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
		// The cast truncates toward zero: -3.7 becomes -3, and 5.9 becomes 5.
		mi.transpose = (int)s.Value;
      }



	}

}
