/*
 * Shows an overlay with a scrollable list of the instruments in the rack of the live-play cell
 * being edited, and stores the tapped row's index as that cell's instrument. The constructor nests
 * a translucent full-width background, a clear panel and the ListPanel, then fades all three in;
 * close removes the background from the scene. Row creation, row filling and tap handling go
 * through static fields, so lPanel and section belong to the most recently built menu. Taps clear
 * Globals.playInfo.touchDataList, and while tutorial.createTutorial is set a tapped row also
 * records a tutorial entry at its centre.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{	
		public class InstrumentsMenu
		{
			 // UI level:

		public static ListPanel lPanel;
		public static Panel panel;
		public static UIColor buttonColour;
		public static string menuType;
		
		public float titleHeight = 0.0f;
		/// <summary>
		/// Null means the menu is closed, which is what close checks before removing anything.
		/// </summary>
		public static Panel background = null;
		
		public ListPanel listPanel = null;

		public static ListSectionCollection section;
		
		public static int cnt = 0;
		
		
		/// <summary>
		/// One list row: an image box inset by an eighth of the row on every side, with a
		/// full-size, semi-transparent button added after it so the button sits over the image. For
		/// a 400 by 100 row, the image box is at (50, 12.5) and is 300 by 75.
		/// </summary>
		private class MyListPanelItem : ListPanelItem
		{
			private const float margin = 5.0f;

			public Button imageButton;
			public ImageBox imageBox;

			
			public MyListPanelItem(float itemWidth, float itemHeight, string processType)
			{
				imageBox = new ImageBox();

				Width = itemWidth;
				Height = itemHeight;

				imageBox.X = itemWidth * 0.125f;
				imageBox.Y = itemHeight * 0.125f;
				imageBox.Width = itemWidth * 0.75f;
				imageBox.Height = itemHeight * 0.75f;
				
				AddChildLast(imageBox);

				imageButton = new Button();
				imageButton.Text = "";
				imageButton.X = 0;
				imageButton.Y = 0;
				imageButton.Width = itemWidth;
				imageButton.Height = itemHeight;
				imageButton.Style = ButtonStyle.Default;
				imageButton.BackgroundFilterColor = new UIColor(1.0f, 1.0f, 1.0f, 0.4f);
				// Every row's button shares one static handler, which tells rows apart only by the
				// button Name that ListItemUpdater writes.
				imageButton.ButtonAction += buttonHit_EventHandler;

				AddChildLast(imageButton);
			}
		}


		public InstrumentsMenu(ref Scene UIScene,
			string processTitle, string processID, UIColor colr,
			int xOffset, int yOffset, int width, int height,
			int backX, int backY, int backWidth, int backHeight)
		{
			// The instrument count for the list comes from the rack of the selected cell
			// (editMatrixIndex), so the rows match that rack's bank.
			MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
			
			ListSectionCollection sections = new ListSectionCollection();
			// A single section whose item count equals the number of instruments in the edited
			// cell's rack, so the updater is asked for indices 0 to count-1 of that bank.
			sections.Add(new ListSection("Instruments:", Globals.playInfo.player.rackBankInfoList[mi.rack].instrumentBankInfoList.Count));
			section = sections;

			menuType = processID;
			buttonColour = colr;
			
			background = new Panel();
			background.SetPosition(backX, backY);
			// The background spans the full actual screen width. Its height and that of the inner
			// panel both come from backHeight.
			background.Width = Globals.actualScreenWidth;  
			background.Height = backHeight;
			background.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.55f);
			UIScene.RootWidget.AddChildLast(background);

			titleHeight = 0;

			panel = new Panel();
			panel.SetPosition(xOffset, 0);
			panel.Width = width;
			panel.Height = backHeight;
			panel.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.0f);
			background.AddChildLast(panel);

			lPanel = new ListPanel();
			listPanel = lPanel;
			lPanel.Name = processID;
			lPanel.ScrollBarVisibility = ScrollBarVisibility.ScrollingVisible;
			lPanel.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
			// The list is inset 5 units on both sides of the panel (width minus 10, x of 5) and 4
			// units down from its top.
			lPanel.Width = width - 10;
			lPanel.Height = height;
			lPanel.SetPosition(5, 4);
			// The creator only builds empty, sized rows. The updater then fills a row for its
			// Index, so the name, colour and button Name all come from ListItemUpdater.
			lPanel.SetListItemCreator(ListItemCreator);
			lPanel.SetListItemUpdater(ListItemUpdater);
			lPanel.Sections = section;
			
			// Any touch on the list, not only on a row button, clears the pending touch data.
			lPanel.TouchEventReceived += listPanelReceive;

			lPanel.ShowSection = false;
			lPanel.ShowItemBorder = true;
			
			lPanel.Visible = true;
			lPanel.UpdateItems();
			panel.AddChildLast(lPanel);

			// The list, background and panel all fade in linearly over this same duration.
			float mDuration = 500;
	
			FadeInEffect fi = new FadeInEffect(lPanel, mDuration, FadeInEffectInterpolator.Linear);
			fi.Start();
			
			fi = new FadeInEffect(background, mDuration, FadeInEffectInterpolator.Linear);
			fi.Start();

			fi = new FadeInEffect(panel, mDuration, FadeInEffectInterpolator.Linear);
			fi.Start();
		}

		public static ListPanelItem ListItemCreator()
		{
		    // Row height is the list height divided by 4.5, so about four and a half rows show at
		    // once. For a list 360 high, each row is 80.
		    return new MyListPanelItem(lPanel.Width, lPanel.Height/4.5f, lPanel.Name);
		}
	

		// external call closes the instruments menu
		public void close(ref Scene UIScene)
		{
			// The null check makes a second close do nothing. Clearing touchDataList drops any
			// touches gathered while the menu was open.
			if (background != null)
			{
				UIScene.RootWidget.RemoveChild(background);
				
				Globals.playInfo.touchDataList.Clear();

				// remove this control
				background = null;				
			}
		}
		
	
		/// <summary>
		/// Looks the edited cell up again on every call, so rows always show the bank of the rack
		/// selected at the time they are filled.
		/// </summary>
		public void ListItemUpdater(ListPanelItem item)
		{

			// If we receive an unexpected item type, we return without doing any processing
			if (!(item is MyListPanelItem))
			{
				return;
			}
			
			float r = 0.0f; float g = 0.0f; float b = 0.0f;
			MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
				
			// Fill in the item appropriately for its data
			MyListPanelItem myItem = item as MyListPanelItem;

			// Populate it
			JPGraphics.getTileColor(Globals.playInfo, mi.rack, item.Index, ref r, ref g, ref b);
			// The tint is the instrument's own r, g, b from getTileColor, at half alpha.
			myItem.BackgroundColor = new UIColor(r, g, b, 0.5f);

			
			myItem.imageButton.Text = Globals.playInfo.player.rackBankInfoList[mi.rack].instrumentBankInfoList[item.Index].name;
			
			// The row index stored as text is what buttonHit_EventHandler parses back with
			// Convert.ToInt32.
			myItem.imageButton.Name = item.Index.ToString();
		
			// Matches the height used in ListItemCreator, so the button tracks the current list
			// height.
			myItem.imageButton.Height = lPanel.Height/4.5f;
		}
		
		/// <summary>
		/// Resolves the tapped row from the button's Name. Convert.ToInt32 throws on a Name that
		/// isn't numeric, so this relies on ListItemUpdater having filled the row first.
		/// </summary>
		public static void buttonHit_EventHandler(object sender, TouchEventArgs e)
		{
			Globals.playInfo.touchDataList.Clear();
			
			Button btn = sender as Button;
			int j = Convert.ToInt32(btn.Name);

			
			
		    if (tutorial.createTutorial == true)
			{
				// Converts the button size and row position from actual-screen units to
				// screenWidth/screenHeight units. If actualScreenWidth is 1920 and screenWidth is
				// 960, a row at X 0 with a width of 800 gives a recorded centre X of 0 + 400/2 =
				// 200.
				float fH = btn.Height * (Globals.screenHeight / (float)Globals.actualScreenHeight);
				float fW = btn.Width * (Globals.screenWidth / (float)Globals.actualScreenWidth);
				ListPanelItem lpi = (ListPanelItem)btn.Parent;
				float fY = lpi.Y * (Globals.screenHeight / (float)Globals.actualScreenHeight);
				float fX = lpi.X * (Globals.screenWidth / (float)Globals.actualScreenWidth);
				
				tutorial.createEntry(fX+fW/2, fY+fH/2, tutorial.widget.instrumentSelect, tutorial.action.on);
				// After the entry's position, the row index, button height and unscaled row Y are
				// stored as extra values.
				tutorial.addValue(j);
				tutorial.addValue(btn.Height);
				tutorial.addValue(lpi.Y);
				tutorial.finishEntry("");
			}
						
			// The cell is looked up again by editMatrixIndex, so the pick applies to whatever cell is
			// selected when the tap arrives.
			MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
			
			// Stores the tapped index as the instrument of the MatrixInfo fetched just above.
			mi.instrument = j;
		}


		public static void listPanelReceive(object sender, TouchEventArgs e)
		{
			// Avoid any control items processing multiple touch events because of
			// a very fast touch response, so only paw it for 1 or so frames, then touch it again
			Globals.playInfo.touchDataList.Clear();
		}

		} // public class InstrumentsMenu
} // namespace
