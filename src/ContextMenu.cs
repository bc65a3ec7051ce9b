using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
/// <summary>
/// This is the context sensitive menu used for various things.
/// Each possible context menu can be a page that is swapped into and out of the user's context below where they can choose an item.
/// 
/// </summary>
namespace MusicMatrix
{
    // context menu for the cell within the arpeggiator matrix
    public class ContextMenu
    {
        public Boolean getTouchFlag()
        {
            return menuTouchedFlag;
        }
        /// <summary>
        /// Constructor. Depending on what the context menu is to be used for, we use all the other inputs to set it up
        /// </summary>
        /// <param name="UIScene">Target scene within which the menu is to be instantiated</param>
        /// <param name="processTitle">Label of the menu, if you wish it to be displayed at the pont of creation</param>
        /// <param name="processID">Type of menu generated. What it is used for. Important as the menu has to know what to do with itself in the closure</param>
        /// <param name="colr">colour of the menu or various components</param>
        /// <param name="xOffset">offset from 0 on the background panel that the top level panel is positioned at for X coordinate</param>
        /// <param name="yOffset">offset from 0 on the background panel that the top level panel is positioned at for Y coordinate</param>
        /// <param name="width">width of the panel the menu used within</param>
        /// <param name="height">height of the panel that the menu is used within</param>
        /// <param name="backX">X position of the base background within the screen</param>
        /// <param name="backY">Y position of the base background within the screen</param>
        /// <param name="backWidth">Width of the background panel</param>
        /// <param name="backHeight">Height of the background panel</param>
        /// <param name="cellNum">the cell of the matrix that this menu is being used within</param>
        public ContextMenu(ref Scene UIScene,string processTitle,string processID, UIColor colr,
            int xOffset,int yOffset,int width,int height,int backX, int backY, int backWidth,int backHeight,int cellNum, int fID)
        {
            // fingerID and cell are stored per instance, but handlers are static and read
            // staticCell, so the most recently constructed menu decides which cell every button
            // acts on.
            fingerID = fID;
            processTitle = "";
            cell = cellNum;
            staticCell = cellNum;
            menuTouchedFlag = false;
            // create a panel for the background
            ListSectionCollection sectionx = new ListSectionCollection();
            // First section holds one row per entry in buttonNames; its rows have indices 0..3, so
            // the second section starts at index 4.
            sectionx.Add(new ListSection("Options:", buttonNames.Length));
            section = sectionx;
            // One extra row beyond the icon list is the "<None>" entry, which sits at index
            // buttonNames.Length; icon rows follow it.
            section.Add(new ListSection("Icons:", iconBank.iconSpriteList.Length + 1));
            menuType = processID;
            buttonColour = colr;
            // Full-screen dimmed backdrop; it is the root of everything this menu adds, so
            // removing it in close or fullClose removes the whole menu.
            background = new Panel();
            background.SetPosition(0, 0);
            background.Width = Globals.actualScreenWidth;
            background.Height = Globals.actualScreenHeight;
            background.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.8f);
            UIScene.RootWidget.AddChildLast(background);
            titleHeight = 0;
            panel = new Panel();
            // Only xOffset shifts the panel horizontally; yOffset is not applied and the panel
            // always starts at backY.
            panel.SetPosition(xOffset + backX, backY);
            panel.Width = width;
            panel.Height = backHeight;
            panel.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.0f);
            background.AddChildLast(panel);

            lPanel = new ListPanel();
            lPanel.Name = processID;
            lPanel.ScrollBarVisibility = ScrollBarVisibility.ScrollingVisible;
            lPanel.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.5f);
            lPanel.Width = width - 10;
            lPanel.Height = height;
            lPanel.SetPosition(5, 4);	
            lPanel.SetListItemCreator(ListItemCreator);
            lPanel.SetListItemUpdater(ListItemUpdater);
            lPanel.Sections=section;
            // Any touch on the list sets menuTouchedFlag and clears the shared touch list, so the
            // same touch is not also handled by the grid underneath.
            lPanel.TouchEventReceived += new EventHandler<TouchEventArgs>(listPanelReceive);
            lPanel.ShowSection = true;
            lPanel.ShowItemBorder = true;
            lPanel.Visible = true;
            lPanel.UpdateItems();
            panel.AddChildLast(lPanel);


            // make the fade entry
            float fadeTime = 500.0f;
            // All three widgets fade in together over 500 ms so the backdrop and list appear as
            // one unit.
            FadeInEffect fadeEffect = new FadeInEffect(lPanel,fadeTime,FadeInEffectInterpolator.Linear);
            fadeEffect.Start();
            fadeEffect = new FadeInEffect(background, fadeTime, FadeInEffectInterpolator.Linear);
            fadeEffect.Start();
            fadeEffect = new FadeInEffect(panel, fadeTime, FadeInEffectInterpolator.Linear);
            fadeEffect.Start();
        }

        public void fadeUpdate()
        {
            long messageFadeTimeMS = Globals.playInfo.stopwatch.ElapsedMilliseconds;

        }
        public static ListPanelItem ListItemCreator()
        {
            // Row height is a sixth of the list height, so six rows are visible at once; e.g. a
            // 600 px list gives 100 px rows. ListItemUpdater sets the button to the same height.
            return new MyListPanelItem(lPanel.Width, lPanel.Height / 6.0f, lPanel.Name);
        }

        /// <summary>
        /// Button names are the row index as text (set in ListItemUpdater), so the id here is the
        /// row index: 0 to 3 are the option buttons, higher values are icon rows.
        /// </summary>
        public static void buttonHit_EventHandler(object sender, TouchEventArgs e)
        {
            menuTouchedFlag = true;
            Globals.playInfo.touchDataList.Clear();
            Button b = sender as Button;
            int id = Convert.ToInt32(b.Name);
            if(id <buttonNames.Length)
            {
                messageBox mBox = new messageBox();
                mBox.lPanel = lPanel;
                mBox.index = staticCell;
                if(id ==0)
                {
                    jConsole.WriteLine("cut matrix");
                    // Cut copies the cell first and clears it afterwards, so the clipboard holds
                    // the data from before the clear.
                    Globals.copyPasteMatrixData = LoadSave.copyMatrix(Globals.playInfo.dataToSave.livePlay.livePlayCellList[staticCell]);
                    MatrixInfo t = Globals.playInfo.dataToSave.livePlay.livePlayCellList[staticCell];
                    t.clearArray();
                    
                }
                else if( id ==1)
                {
                    jConsole.WriteLine("Copy matrix");
                    	Globals.copyPasteMatrixData = LoadSave.copyMatrix(Globals.playInfo.dataToSave.livePlay.livePlayCellList[staticCell]);
                }
                else if( id ==2)
                {
                    jConsole.WriteLine("Paste matrix");
                    // Pasting is only allowed between cells with the same rack; otherwise nothing
                    // happens, matching the greyed-out Paste row drawn in ListItemUpdater.
                    if(Globals.copyPasteMatrixData!=null && 
                        Globals.playInfo.dataToSave.livePlay.livePlayCellList[staticCell].rack == Globals.copyPasteMatrixData.rack)
                    {
                        jConsole.WriteLine("pasting to :"+staticCell);
                        // An empty cell is overwritten at once; a cell with active entries asks
                        // first through a message box tagged "PASTE", which is given the list
                        // panel and cell index.
                        if(Globals.playInfo.dataToSave.livePlay.livePlayCellList[staticCell].ActiveCount==0)
                        {
                              LoadSave.pasteMatrix2(Globals.playInfo.dataToSave.livePlay.livePlayCellList[staticCell],  Globals.copyPasteMatrixData);
                        }
                        else
                        {
                            mBox.create("Paste Matrix","Overwrite matrix data?",MessageDialogStyle.OkCancel,"PASTE"); 
                      
                        }
                       
                    }
                }
                else if(id ==3)
                {
                    jConsole.WriteLine("edit matrix");
                    // The menu is closed and its global reference cleared before the palette
                    // screen is entered.
                    if(Globals.contextMenu != null)
                    {
                        Globals.contextMenu.close(ref Globals.playInfo.UIScene);
                        Globals.contextMenu = null;
                    }
                    PaletteScreen.initScreenSwap(Globals.playInfo, staticCell);
                    	
                    
                }
               
                
            }
           
            else
            {
                // Row buttonNames.Length is "<None>", so it yields icon 0 and the first sprite row
                // yields 1. The stored icon is therefore the sprite index plus one, with 0 meaning
                // no icon.
                id -= buttonNames.Length;
                Globals.playInfo.dataToSave.livePlay.livePlayCellList[staticCell].icon = id;
              
            }
        }
        /// <summary>
        /// Same as close, but it also clears the shared touch list so the touch that closed the
        /// menu does not reach the screen beneath.
        /// </summary>
        public void fullClose(ref Scene UIScene)
        {
            if (background != null)
            {
                UIScene.RootWidget.RemoveChild(background);
                Globals.playInfo.touchDataList.Clear();
                background = null;
            }
        }
        /// <summary>
        /// Repeated calls do nothing because background is null after the first removal.
        /// </summary>
        public void close(ref Scene UIScene)
        {
            if (background != null)
            {
                UIScene.RootWidget.RemoveChild(background);
                background = null;
            }
        }
        public void ListItemUpdater(ListPanelItem item)
        {
            if (item is MyListPanelItem)
            {
               MyListPanelItem listItem = item as MyListPanelItem;
                listItem.imageButton.TextFont = JPGraphics.JPFont_Letters;
                // Option rows are blue, with every odd row a quarter darker, so neighbouring rows
                // can be told apart.
                if(item.Index <buttonNames.Length)
                {
                    if(item.Index ==2)
                    {
                        listItem.imageButton.Text = "Paste";
                        // Paste is grey when the clipboard is empty and blue-grey when its rack
                        // differs from this cell's; it is only shown active when
                        // buttonHit_EventHandler would paste.
                        if(Globals.copyPasteMatrixData != null)
                        {
                            if(Globals.playInfo.dataToSave.livePlay.livePlayCellList[staticCell].rack != Globals.copyPasteMatrixData.rack)
                            {
                                listItem.BackgroundColor = new UIColor(0.22f, 0.22f, 0.32f, 1.0f);
                            }
                            else
                             listItem.BackgroundColor = new UIColor(0.0f, 0.5f, 0.92f * (1.0f - 0.25f * (item.Index % 2)), 1.0f);
                        }
                        else
                            listItem.BackgroundColor = new UIColor(0.22f, 0.22f, 0.22f, 1.0f);
                    }
                    else
                    {
                        listItem.BackgroundColor = new UIColor(0.0f, 0.5f, 0.92f * (1.0f - 0.25f * (item.Index % 2)), 1.0f);
                        listItem.imageButton.Text = buttonNames[item.Index];
                    }
                    listItem.imageButton.Style = ButtonStyle.Default;
                    listItem.imageBox.Image = null;
                }
                else
                {
                    // For sprite rows, the sprite index is the row index minus the option count
                    // minus one for the "<None>" row; e.g. with four options, row 5 shows sprite
                    // 0.
                    int id = item.Index - buttonNames.Length - 1;
                    listItem.BackgroundColor = new UIColor(0.52f, 0.32f, 0.92f * (1.0f - 0.25f * (item.Index % 2)), 1.0f);
                    if(item.Index != buttonNames.Length)
                    {
                        listItem.imageButton.Text = "";
                        listItem.imageBox.Image = new ImageAsset(iconBank.iconSpriteList[id].jTexture);
                    }
                    else
                    {
                        listItem.imageButton.Text = "<None>";
                        listItem.imageBox.Image = null;
                    }

                }
              // buttonHit_EventHandler parses this back into an int, so the name has to stay the
              // plain row index.
              listItem.imageButton.Name = item.Index.ToString();
              listItem.imageButton.Height = lPanel.Height / 6.0f;
             
            }
        }

        public static void listPanelReceive(object sender, TouchEventArgs e)
        {
            menuTouchedFlag = true;
            Globals.playInfo.touchDataList.Clear();
            
        }
        public static void buttonSlide_EventHandler(object sender, MotionEventArgs e)
        {
            jConsole.WriteLine("help");

        }
        
        /// <summary>
        /// State is static so the static handlers and item creator can reach it; only one
        /// ContextMenu can be live at a time, and building a new one replaces these fields.
        /// </summary>
        public static Panel background = null;
        public static PopupList popList;
        public static PopupListItemCollection popItem;
        public static ListPanel lPanel;
        public static Panel panel;
        public static UIColor buttonColour;
        public static string menuType;
        public static ListSectionCollection section;
        public float titleHeight;
        public static string[] buttonNames = new string[4] {"Cut","Copy","Paste","Edit",};
        public int cell;
        public static int staticCell;
        public static int cnt = 0;
        public int fingerID;
        public static bool menuTouchedFlag;

        /// <summary>
        /// Row widget: an image box inset by an eighth on each side, with a full-size
        /// transparent-tinted button over it that receives the touch.
        /// </summary>
        private class MyListPanelItem:ListPanelItem
        {
            private const float margin = 5;
            public Button imageButton;
            public ImageBox imageBox;
            public MyListPanelItem(float itemWidth, float itemHeight, string processType)
            {
                imageBox = new ImageBox();
                this.Width = itemWidth;
                this.Height = itemHeight;
                imageBox.X = itemWidth*0.125f;
                imageBox.Y = itemHeight*0.125f;
                imageBox.Width = itemWidth*0.75f;
                imageBox.Height = itemHeight*0.75f;
                this.AddChildLast(imageBox);
                //make button that does the touch ---------------------
                imageButton = new Button();
                imageButton.Text = "";
                imageButton.X = 0;
                imageButton.Y = 0;
                imageButton.Width = itemWidth;
                imageButton.Height = itemHeight;
                imageButton.Style = ButtonStyle.Default;
                imageButton.BackgroundFilterColor = new UIColor(1.0f, 1.0f, 1.0f, 0.4f);
                imageButton.TextFont = JPGraphics.JPFont_Letters;
                imageButton.ButtonAction += new EventHandler<TouchEventArgs>(ContextMenu.buttonHit_EventHandler);
                this.AddChildLast(imageButton);

            }
        }

       

        public long timeMS;


    }
    /// <summary>
    /// Pop-up list of echo presets; the chosen preset index is written into FXType of the cell at
    /// Globals.playInfo.editMatrixIndex.
    /// </summary>
    public class EffectsMenu
    {
        /// <summary>
        /// Constructor. Depending on what the context menu is to be used for, we use all the other inputs to set it up
        /// </summary>
        /// <param name="UIScene">Target scene within which the menu is to be instantiated</param>
        /// <param name="processTitle">Label of the menu, if you wish it to be displayed at the pont of creation</param>
        /// <param name="processID">Type of menu generated. What it is used for. Important as the menu has to know what to do with itself in the closure</param>
        /// <param name="colr">colour of the menu or various components</param>
        /// <param name="xOffset">offset from 0 on the background panel that the top level panel is positioned at for X coordinate</param>
        /// <param name="yOffset">offset from 0 on the background panel that the top level panel is positioned at for Y coordinate</param>
        /// <param name="width">width of the panel the menu used within</param>
        /// <param name="height">height of the panel that the menu is used within</param>
        /// <param name="backX">X position of the base background within the screen</param>
        /// <param name="backY">Y position of the base background within the screen</param>
        /// <param name="backWidth">Width of the background panel</param>
        /// <param name="backHeight">Height of the background panel</param>
       
        public EffectsMenu(ref Scene UIScene, string processTitle,string processID, 
            UIColor colr,int xOffset, int yOffset, int width, int height,int backX, int backY,
            int backWidth,int backHeight)
        {
            MatrixInfo matrixModel = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
           ListSectionCollection sectionx = new ListSectionCollection();
           // One row per delay preset; the section header is hidden, so row indices map directly
           // to preset indices.
           sectionx.Add(new ListSection("Effects:",Globals.playInfo.delayPresets.entries.Count));
           section = sectionx;
            // create a panel for the background
            menuType = processID;
            buttonColour = colr;
            background = new Panel();
            background.SetPosition(backX,backY);
            background.Width = Globals.actualScreenWidth;
            background.Height = backHeight;
            background.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.8f);
            UIScene.RootWidget.AddChildLast(background);
            titleHeight = 0;
            panel = new Panel();
            panel.SetPosition(xOffset,0);
            panel.Width = width;
            panel.Height = backHeight;
            panel.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.0f);
            background.AddChildLast(panel);

            lPanel = new ListPanel();
             listPanel = lPanel;
            lPanel.Name = processID;
            lPanel.ScrollBarVisibility = ScrollBarVisibility.ScrollingVisible;
            lPanel.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.5f);
            lPanel.Width = width - 10;
            lPanel.Height = height;
            lPanel.SetPosition(5, 4);	
            lPanel.SetListItemCreator(ListItemCreator);
            lPanel.SetListItemUpdater(ListItemUpdater);
            lPanel.Sections=section;
            lPanel.TouchEventReceived += new EventHandler<TouchEventArgs>(listPanelReceive);
            lPanel.ShowSection = false;
            lPanel.ShowItemBorder = true;
            lPanel.Visible = true;
            lPanel.UpdateItems();
            panel.AddChildLast(lPanel);


            // make the fade entry
            float fadeTime = 500.0f;
            FadeInEffect fadeEffect = new FadeInEffect(lPanel,fadeTime,FadeInEffectInterpolator.Linear);
            fadeEffect.Start();
            fadeEffect = new FadeInEffect(background, fadeTime, FadeInEffectInterpolator.Linear);
            fadeEffect.Start();
            fadeEffect = new FadeInEffect(panel, fadeTime, FadeInEffectInterpolator.Linear);
            fadeEffect.Start();
        }
        public static ListPanelItem ListItemCreator()
        {
            // Rows are the list height divided by 5.5, so five and a half rows show and the partly
            // visible row hints that the list scrolls.
            return new MyListPanelItem(lPanel.Width, lPanel.Height / 5.5f, lPanel.Name);
        }

        public static void buttonHit_EventHandler(object sender, TouchEventArgs e)
        {
            Globals.playInfo.touchDataList.Clear();
            Button b = sender as Button;
            int id = Convert.ToInt32(b.Name);
            // When a tutorial is being recorded, the touched button's centre is converted from
            // actual screen size to the logical screen size and logged together with the preset
            // index.
            if(tutorial.createTutorial == true)
            {
                float h = b.Height * ((float)Globals.screenHeight / Globals.actualScreenHeight);
                float w = b.Width * ((float)Globals.screenWidth / Globals.actualScreenWidth);
                ListPanelItem item = (ListPanelItem)b.Parent;
                float y = item.Y * ((float)Globals.screenHeight / Globals.actualScreenHeight);
                float x = item.X * ((float)Globals.screenWidth / Globals.actualScreenWidth);
                tutorial.createEntry(x + w/2, y +h/2, tutorial.widget.echoSelect, tutorial.action.on);
                tutorial.addValue(id);
                tutorial.addValue(b.Height);
                tutorial.addValue(item.Y);
                tutorial.finishEntry(""); 
            }


                MatrixInfo matrixModel = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
            // The button name is the row index, which equals the preset index, so it is stored as
            // the effect type directly.
            matrixModel.FXType = id;

           
		
           
		
            
        }
        public void close(ref Scene UIScene)
        {
            jConsole.WriteLine("attempt to remove..");
            if (background != null)
            {
                jConsole.WriteLine("remove");
                UIScene.RootWidget.RemoveChild(background);
                Globals.playInfo.touchDataList.Clear();
                background = null;
            }
           
        }
        public void ListItemUpdater(ListPanelItem item)
        {
            if (item is MyListPanelItem)
            {
                MatrixInfo matrixModel = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
                
                MyListPanelItem listItem = item as MyListPanelItem;
                // Row 0 has no number label; the other rows are prefixed with their index.
                if(listItem.Index>0)
                {
                    listItem.textPanel.Text = listItem.Index.ToString()+":";
                    listItem.textPanel.HorizontalAlignment = HorizontalAlignment.Left;
                    listItem.textPanel.TextColor = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
                }
                else
                {
                    listItem.textPanel.Text = "";
                }
                // Even rows get zero green and odd rows 0.8, so the rows alternate between black
                // and green at half alpha.
                listItem.BackgroundColor = new UIColor(0.0f, 0.8f * (item.Index % 2), 0.0f, 0.5f);
                listItem.imageButton.Text = Globals.playInfo.delayPresets.entries[listItem.Index].name;
              listItem.imageButton.Name = item.Index.ToString();
              listItem.imageButton.Height = lPanel.Height / 5.5f;
             
            }
        }

        public static void listPanelReceive(object sender, TouchEventArgs e)
        {
            Globals.playInfo.touchDataList.Clear();
        }
        public static Panel background = null;
        public static ListPanel lPanel;
        public ListPanel listPanel;
        public static Panel panel;
        public static UIColor buttonColour;
        public static string menuType;
        public static ListSectionCollection section;
        public float titleHeight;
        public static int cnt = 0;
        private class MyListPanelItem:ListPanelItem
        {
            private const float margin = 5;
            public Button imageButton;
            public Label textPanel;
            public MyListPanelItem(float itemWidth, float itemHeight, string processType)
            {
                textPanel = new Label();
                this.Width = itemWidth;
                this.Height = itemHeight;
                textPanel.X = itemWidth * 0.05f;
                textPanel.Y = itemHeight * 0.125f;
                textPanel.Width = itemWidth * 0.75f;
                textPanel.Height = itemHeight * 0.75f;
                this.AddChildLast(textPanel);
                //make button that does the touch ---------------------
                imageButton = new Button();
                imageButton.Text = "";
                imageButton.X = 0;
                imageButton.Y = 0;
                imageButton.Width = itemWidth;
                imageButton.Height = itemHeight;
                imageButton.Style = ButtonStyle.Default;
                imageButton.BackgroundFilterColor = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
                imageButton.ButtonAction += new EventHandler<TouchEventArgs>(EffectsMenu.buttonHit_EventHandler);
                this.AddChildLast(imageButton);

            }
        }

       

     
}
}
