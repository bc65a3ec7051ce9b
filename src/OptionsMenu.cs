/*
 * Shows a dimmed full-width overlay holding a list of six option buttons, fades it in, and routes
 * each tap to a load, save, delete, new-project, tutorial or credits action. The constructor
 * stores the list, panels and section in static fields. The static row creator and the static tap
 * handler read those fields, so they always act on the most recently built menu. ListItemUpdater
 * stamps each row's button with its index as Name, and the handler parses that Name back to pick
 * the action. close removes the overlay and nulls it, so the next call does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI; // UI Namespace
using Scene = Sce.PlayStation.HighLevel.UI.Scene;

namespace MusicMatrix
{
    public class OptionsMenu
    {
        /// <summary>
        /// Root widget of the menu; set to null once removed from the scene, which lets close skip
        /// work on later calls.
        /// </summary>
        public static Panel background = null;

        public static ListPanel lPanel;
        public static Panel panel;
        public static UIColor buttonColour;

        /// <summary>
        /// The position of each entry is the index the tap handler switches on; the list's item
        /// count and row height also come from this array's length.
        /// </summary>
        public static string[] buttonNames = new string[] { "Load", "Save", "Delete", "New","Tutorial","Credits" };

        public float titleHeight ;
        public static string menuType;
        public static ListSectionCollection section;

        public static int cnt = 0;
		
		public OptionsMenu(ref Scene UIScene, string processTitle, string processID, UIColor colr, int xOffset, int yOffset, int width, int height, int backX, int backY, int backWidth, int backHeight)
		{

			ListSectionCollection sections = new ListSectionCollection();
			// One section with one item per button name, so the list shows exactly six rows.
			sections.Add(new ListSection("Options:", buttonNames.Length));
			
			section = sections;
			menuType = processID;
			
	        buttonColour = colr;
			
			background = new Panel();	// background panel
	        background.SetPosition(backX,backY);
	        // The overlay spans the full actual screen width at backHeight, darkening the editor
	        // underneath.
	        background.Width = Globals.actualScreenWidth;
	        background.Height = backHeight;
	        background.BackgroundColor = new UIColor(0.0f,0.0f,0.0f,0.35f);  // dark background over editor
	        UIScene.RootWidget.AddChildLast(background);
			
			titleHeight = 0.0f ;
			
			// we'll allow panel to slide in
			panel = new Panel();
	        panel.SetPosition(xOffset,0);
	        panel.Width = width ;
	        panel.Height = backHeight ;
	        panel.BackgroundColor = new UIColor(0.0f,0.0f,0.0f,0.0f);
	        background.AddChildLast(panel);			
			
			// Create the ListPanel Widget
	        lPanel = new ListPanel();
	        lPanel.Name = processID;
	        lPanel.ScrollBarVisibility = ScrollBarVisibility.ScrollingVisible ;
	        lPanel.BackgroundColor = new UIColor ( 0.0f,0.0f,0.0f,0.7f);
	        // Inset 5 on each side (width minus 10, x of 5) and 4 from the top inside the sliding
	        // panel.
	        lPanel.Width =  width - 10;
	        lPanel.Height = height;
	        lPanel.SetPosition(5,4);
	
	        // The ListPanel calls the creator to build rows and the updater to fill in their text
	        // and Name.
	        lPanel.SetListItemCreator(ListItemCreator);
	        lPanel.SetListItemUpdater(ListItemUpdater);
	
	        lPanel.Sections = section;
	        // Any touch on the list clears the shared touch list, so taps on the menu leave no
	        // entries behind in it.
	        lPanel.TouchEventReceived += new EventHandler<TouchEventArgs>(listPanelReceive);
	        lPanel.ShowSection = false;
	        lPanel.ShowItemBorder = true;
	        lPanel.Visible = true ;
	        lPanel.UpdateItems();

	        panel.AddChildLast(lPanel);
			
        	// All three widgets use the same duration, so they fade in together.
        	float time = 500.0f;

        	FadeInEffect effect = new FadeInEffect(lPanel,time,FadeInEffectInterpolator.Linear);
			effect.Start();

        	effect = new FadeInEffect(background,time,FadeInEffectInterpolator.Linear);
			effect.Start();

        	effect = new FadeInEffect(panel,time,FadeInEffectInterpolator.Linear);
			effect.Start();
		}

		public static ListPanelItem ListItemCreator()
		{
	        // Each row gets an equal share of the list height; a list 360 high with six names
	        // gives rows 60 high. This reads the static lPanel, so it must be set before items are
	        // built.
	        return new MyListPanelItem( OptionsMenu.lPanel.Width,OptionsMenu.lPanel.Height/buttonNames.Length, OptionsMenu.lPanel.Name);
		}		

	    private class MyListPanelItem : ListPanelItem
	    {
	        private const float margin = 5.0f;
	        public Button imageButton;
	        public ImageBox imageBox;

	        public MyListPanelItem(float itemWidth, float itemHeight, string processType)
	        {			

		        // Image box let's us put a picture in the row
	            imageBox = new ImageBox();
	        	Width = itemWidth;
	        	Height = itemHeight;
	            // Centres the image box at 75% of the row with a 12.5% margin; a row 300 wide
	            // gives x 37.5 and width 225.
	            imageBox.X = itemWidth *0.125f;
	        	imageBox.Y = itemHeight *0.125f;
	            imageBox.Width = itemWidth *0.75f;
	        	imageBox.Height = itemHeight *0.75f;
	            AddChildLast(imageBox);

	            // The button covers the whole row and is added after the image box, so it sits on
	            // top of it.
	            imageButton = new Button();
	            imageButton.Text = "";
	            imageButton.X=0;
	            imageButton.Y=0;
	        	imageButton.Width = itemWidth ;
	        	imageButton.Height = itemHeight ;
	            imageButton.Style = ButtonStyle.Default ;
	            imageButton.BackgroundFilterColor = new UIColor(1.0f, 1.0f, 1.0f, 0.4f);
	            imageButton.TextFont = JPGraphics.JPFont_Letters ;
	            // Every row's button shares one static handler, which tells rows apart by the
	            // button's Name.
	            imageButton.ButtonAction += OptionsMenu.buttonHit_EventHandler;
	            AddChildLast(imageButton);

	        }
	        
	    }

		public static void buttonHit_EventHandler(System.Object sender, TouchEventArgs e)
		{
			Globals.playInfo.touchDataList.Clear();

            Button button = sender as Button;

            // Name holds the row index as text, written by ListItemUpdater; parsing it gives 0 to
            // 5 for the six entries.
            int valTag = System.Convert.ToInt32(button.Name);
			
			if(valTag<buttonNames.Length)
			{
				// The message box is built on every tap but is only shown for New.
				messageBox mBox = new messageBox();
				mBox.lPanel = OptionsMenu.lPanel;
				
				
				if(valTag==0)	// Load from disk
				{
					jConsole.WriteLine("load");
		            Callbacks.LoadSaveCallback("Load");
				}
				else if(valTag==1)	// Save to disk
				{
					jConsole.WriteLine("save");
		            Callbacks.LoadSaveCallback("Save");
				}
				else if(valTag ==2)	// Delete from disk
				{
					jConsole.WriteLine("delete");
		            Callbacks.LoadSaveCallback("Delete");
				}
				else if(valTag==3)	// New Project
				{
					jConsole.WriteLine("new");
					// New does not clear anything here; it asks for OK or Cancel and passes "NEW"
					// as the dialog's identifier.
					mBox.create("New","Clear all data?",MessageDialogStyle.OkCancel,"NEW");
				}
				else if(valTag==4)	// Tutorial
				{
					// Closes the file menu first, if one is open, before the tutorial is loaded.
					if(Globals.fileMenu !=null)
					{				
						Globals.fileMenu.close(ref Globals.playInfo.UIScene);
					}
					jConsole.WriteLine("delete");
		            Callbacks.LoadSaveCallback("LoadTutorial");
				}
				else if(valTag==5)	// Credits
				{
					credits.display(ref Globals.playInfo.UIScene);
				}
				else if(valTag ==6)
				{
					if(Globals.fileMenu !=null)
					{				
						Globals.fileMenu.close(ref Globals.playInfo.UIScene);
					}

					jConsole.WriteLine("load tutorial");
		        	Globals.playInfo.UIScene.RootWidget.RemoveChild(background);
					Globals.playInfo.touchDataList.Clear();
					background = null ;
					
					Globals.resetAll();
					tutorial.startRecord();
				}
				else if(valTag == 7)
				{
					// Create a Text Input dialog
					Sce.PlayStation.Core.Environment.TextInputDialog inputDialog = new Sce.PlayStation.Core.Environment.TextInputDialog();
					inputDialog.Text = "Enter Tutorial File Name" ;
					inputDialog.Open();
					Globals.textBoxInfo.ID = "SAVE TUT";
					Globals.textBoxInfo.index = valTag;
					Globals.textBoxInfo.textInput = inputDialog;
				}
			}
		}

		public void close(ref Scene UIScene)
		{	
			if(background !=null)
			{
	        	UIScene.RootWidget.RemoveChild(background);
				// Clearing touches after removal keeps the closing tap from carrying over into the
				// editor.
				Globals.playInfo.touchDataList.Clear();
				
				background = null ;
			}
		}
		
        /// Set the data on a List Item
        /// This is called when an item is created 
        /// and when it is scrolled around
	    public void ListItemUpdater(ListPanelItem item)
	    {

	        // Only rows built by ListItemCreator are filled in; other item types are ignored.
	        if (item is MyListPanelItem)
	        {
	            MyListPanelItem listItem = item as MyListPanelItem;

	            listItem.BackgroundColor = new UIColor ( 0.0f,0.5f,1.0f,1.0f);
	            
	            listItem.imageButton.Text =     buttonNames[item.Index] ;   
	            // Stores the index so buttonHit_EventHandler can map the tap back to this entry.
	            listItem.imageButton.Name =     item.Index.ToString() ;
	   			// Reapplies the row height each time, because rows are updated again as they
	   			// scroll.
	   			listItem.imageButton.Height =   lPanel.Height/buttonNames.Length;
	            listItem.imageButton.BackgroundFilterColor = new UIColor(0.0f, 0.8f, 1.0f, 1.0f);
	        }
		}

		public static void listPanelReceive(System.Object sender, TouchEventArgs e)
		{
			Globals.playInfo.touchDataList.Clear();
		}

	}
}
