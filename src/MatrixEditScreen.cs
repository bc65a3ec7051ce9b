/*
 * Builds and runs the edit screen for the live-play cell at playInfo.editMatrixIndex: it lays out
 * the buttons, draws the note grid each frame and turns touches into note, automation or trigger
 * edits. matrixWidgetInit fills matrixDisplayInfo.matrixButtonList in a fixed order, and
 * matrixDraw reads that list back by index. matrixDraw also stores the grid's cell size and
 * dimensions on the MatrixInfo (cellWidth, cellHeight, xs, ys). matrixGraphicAndUIUpdate divides
 * touch points by those stored values, so a draw pass must run before touches can be mapped to
 * cells. Both sides share getMatrixScreenOffset for the grid's origin.
 */
using System.Xml.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Scene = Sce.PlayStation.HighLevel.UI.Scene;

namespace MusicMatrix
{
	/// <summary>
	/// Edit screen for one live-play cell, the one at playInfo.editMatrixIndex: builds its buttons,
	/// draws the grid each frame and turns touches into note, automation or live-trigger edits.
	/// </summary>
	public class MatrixEditScreen : PlaybackInfo
	{
		
        /// <summary>
        /// Reset to 0 and then filled by PaletteScreen.getCellSize on every matrixDraw call, then
        /// passed to displayPaletteCell. matrixGraphicAndUIUpdate uses a local of the same name,
        /// which it scales by 1.3; this field is not scaled.
        /// </summary>
        public static uint largeCellHeight;
		
		
		/// <summary>
		/// Tags the touched button by setting its Name to "hit", which overwrites the name given at
		/// creation.
		/// </summary>
		public static void buttonReceive(object sender, TouchEventArgs e)
	{
		Button b = sender as Button;
		b.Name = "hit";
	}

	/// <summary>
	/// Does the same tagging and also empties the shared touch list, so matrixGraphicAndUIUpdate
	/// has no touches to turn into grid edits until new touch data arrives.
	/// </summary>
	public static void buttonReceiveClear(object sender, TouchEventArgs e)
	{
		Button b = sender as Button;
		
		b.Name = "hit";
		
		Globals.playInfo.touchDataList.Clear();
	}

	/// <summary>
	/// Replaces the UI scene and rebuilds the button list from empty. List order is a contract with
	/// matrixDraw: index 0 is loop/once and 1 is back; for non-breakbeat racks, 2 is voice, 3 is
	/// echo and 4 is mode.
	/// </summary>
	public static void matrixWidgetInit(PlaybackInfo playInfo)
	{
		// Create a Scene
		playInfo.UIScene = new Scene();
		
		// The rack of the edited cell decides whether the instrument, effects and mode buttons
		// exist at all.
		MatrixInfo info = playInfo.dataToSave.livePlay.livePlayCellList[playInfo.editMatrixIndex];
		int rackIndex = info.rack;
		
		matrixPlayer player = playInfo.player;
		
		int PaletteScreenXOffset=0;
		int PaletteScreenYOffset=0;
		
		PaletteScreen.getPaletteScreenOffset(ref PaletteScreenXOffset, ref PaletteScreenYOffset);
		// Seven slots are allocated, but this method fills two, or five for non-breakbeat racks;
		// buttonCount is the next free slot.
		player.matrixScreenButton = new jSampleButton2[7];
		// Cleared first so indices restart at 0 on each init; otherwise matrixDraw's fixed indices
		// would point at the previous screen's rectangles.
		matrixDisplayInfo.matrixButtonList.Clear();
		
		jButton obj;
		float widthBtn;
		float heightBtn;
		
		obj = new jButton(0,30.0f,370.0f,70.0f,74.03846f);
		matrixDisplayInfo.matrixButtonList.Add(obj);
		
		player.matrixScreenButton[0] = new jSampleButton2((int)obj.bX, (int)obj.bY, (int)obj.bW, (int)obj.bH, ref playInfo.UIScene);
		player.matrixScreenButton[0].setCallback(Callbacks.onceOffCallback);
		player.matrixScreenButton[0].imageButton.Name = "LOOPMODE";
		player.matrixScreenButton[0].SetText("");
		
		player.matrixScreenButton[0].imageButton.TouchEventReceived += (sender, e) => {
	    buttonReceive(sender, e);
		};
		
		// The filter colour has zero alpha, so the button adds no visible tint and the sprites
		// queued by matrixDraw give it its look.
		player.matrixScreenButton[0].imageButton.BackgroundFilterColor = new UIColor(1.0f, 0.0f, 0.0f, 0.0f);
		
		// Slot 0 was filled directly, so the counter starts past it.
		player.buttonCount = 1;
		
		widthBtn = 310;
		heightBtn = 50;
		obj = new jButton(3, -202, 20, widthBtn, heightBtn);
		matrixDisplayInfo.matrixButtonList.Add(obj);

		player.matrixScreenButton[player.buttonCount] = new jSampleButton2((int)obj.bX, (int)obj.bY, (int)obj.bW, (int)obj.bH, ref playInfo.UIScene);
		player.matrixScreenButton[player.buttonCount].setCallback(Callbacks.exitMatrixScreen);
		player.matrixScreenButton[player.buttonCount].imageButton.Name = "MATRIX_EDIT_MODE";
		player.matrixScreenButton[player.buttonCount].SetText("");
		
		player.matrixScreenButton[player.buttonCount].imageButton.TouchEventReceived += (sender, e) => {
	    buttonReceive(sender, e);
		};
		
		player.matrixScreenButton[player.buttonCount].imageButton.BackgroundFilterColor = new UIColor(1.0f, 0.0f, 1.0f, 0.0f);
		player.buttonCount++;
		
		// matrixDraw and matrixGraphicAndUIUpdate test the same breakbeat condition before
		// touching buttons 2 to 4 and the pitch slider. Keep the three checks in step, or
		// matrixDraw indexes past the list.
		if(rackIndex!=Globals.insBreakBeatIndex)
		{
			
			obj = new jButton(0, 775, 380, 70, 65.85185f);
			matrixDisplayInfo.matrixButtonList.Add(obj);
	
			player.matrixScreenButton[player.buttonCount] = new jSampleButton2((int)obj.bX, (int)obj.bY, (int)obj.bW, (int)obj.bH, ref playInfo.UIScene);
			player.matrixScreenButton[player.buttonCount].setCallback(Callbacks.matrixInstrumentMenu);
			player.matrixScreenButton[player.buttonCount].imageButton.Name = "INSTRUMENT";
			player.matrixScreenButton[player.buttonCount].SetText("");
			
			player.matrixScreenButton[player.buttonCount].imageButton.TouchEventReceived += (sender, e) => {
		    // These three buttons use buttonReceiveClear, so opening a menu or switching mode
		    // drops the pending touches instead of letting them edit the grid.
		    buttonReceiveClear(sender, e);
			};
			
			player.matrixScreenButton[player.buttonCount].imageButton.BackgroundFilterColor = new UIColor(1.0f, 0.0f, 1.0f, 0.0f);
			player.matrixScreenButton[player.buttonCount].imageButton.Visible = true;
			player.buttonCount++;
			
			
			obj = new jButton(1, 775, 260, 70, 74.03846f);
			matrixDisplayInfo.matrixButtonList.Add(obj);
	
			player.matrixScreenButton[player.buttonCount] = new jSampleButton2((int)obj.bX, (int)obj.bY, (int)obj.bW, (int)obj.bH, ref playInfo.UIScene);
			player.matrixScreenButton[player.buttonCount].setCallback(Callbacks.matrixEffectsMenu);
			player.matrixScreenButton[player.buttonCount].imageButton.Name = "Echo";
			player.matrixScreenButton[player.buttonCount].SetText("");
			
			player.matrixScreenButton[player.buttonCount].imageButton.TouchEventReceived += (sender, e) => {
		    buttonReceiveClear(sender, e);
			};
			
			player.matrixScreenButton[player.buttonCount].imageButton.BackgroundFilterColor = new UIColor(1.0f, 0.0f, 1.0f, 0.0f);
			player.buttonCount++;
			
			obj = new jButton(2, 30, 270, 70, 59.11111f);
			matrixDisplayInfo.matrixButtonList.Add(obj);
	
			player.matrixScreenButton[player.buttonCount] = new jSampleButton2((int)obj.bX, (int)obj.bY, (int)obj.bW, (int)obj.bH, ref playInfo.UIScene);
			player.matrixScreenButton[player.buttonCount].setCallback(Callbacks.editMatrixModeCallback);
			player.matrixScreenButton[player.buttonCount].imageButton.Name = "MATRIX_EDIT_MODE";
			player.matrixScreenButton[player.buttonCount].SetText("");
			
			player.matrixScreenButton[player.buttonCount].imageButton.TouchEventReceived += (sender, e) => {
		    buttonReceiveClear(sender, e);
			};
			
			player.matrixScreenButton[player.buttonCount].imageButton.BackgroundFilterColor = new UIColor(1.0f, 0.0f, 1.0f, 0.0f);
			player.buttonCount++;
			
		}
		
		// Makes the freshly built scene the one the UI system shows.
		UISystem.SetScene(playInfo.UIScene, null);
	}
	
		/// <summary>
		/// Turns the matrix position and zoom into the grid's top-left pixel: position minus zoom
		/// position plus half the screen, plus half the cell padding. With xPos 0, zoomCurrentPosX
		/// 480 and screenWidth 960, xOffset is 0 - 480 + 480 + 4 = 4.
		/// </summary>
		public static void getMatrixScreenOffset(ref int xOffset, ref int yOffset)
	{
		int cellPadding = 8;
		xOffset = (int)matrixDisplayInfo.xPos;
		xOffset -= matrixDisplayInfo.zoomCurrentPosX;
		xOffset += Globals.screenWidth/2;
		
		yOffset = (int)matrixDisplayInfo.yPos;
		yOffset -= matrixDisplayInfo.zoomCurrentPosY;
		yOffset += Globals.screenHeight/2;
		
		xOffset += cellPadding/2;
		yOffset += cellPadding/2;
	}
	
	/// <summary>
	/// Queues one frame of sprites: the button faces and their one-off fades, the pitch value, the
	/// palette cell, and then every grid cell. It also writes the grid geometry onto the MatrixInfo
	/// for touch handling.
	/// </summary>
	public static void matrixDraw(PlaybackInfo playInfo, float globalFade)
	{
		float r,g,b,f,cr,cg,cb,tileR,tileG,tileB;
		uint xsrc,ysrc,cellWidth,cellHeight,totalYSize,PAD_X,PAD_Y;
		string[] label;
		
		label = new string[]{"EDIT", "PLAYEDIT", "FX"};
		
		string[] onceLabel;
		onceLabel = new string[]{"LOOP", "ONCE"};
		
		int cellIndex;
		int cellGlowIndex;
		int widgetIndex;
		
		int imgIndex;
		
		MatrixInfo info;
		
		globalFade *= Globals.fade;
		
		// Folds the milliseconds within the current second into a triangle wave from 0.5 to 1.0.
		// At 250 ms it is 0.25 + 0.5 = 0.75; at 500 ms it is 1.0; at 750 ms it folds to 0.25 and
		// gives 0.75 again. It drives the pulsing SOLO label.
		Globals.fadeScaler = (playInfo.stopwatch.ElapsedMilliseconds % 1000.0f) / 1000.0f;
		
		if(Globals.fadeScaler > 0.5f)
		{
			Globals.fadeScaler = 1 - Globals.fadeScaler;
		}
		
		Globals.fadeScaler += 0.5f;
	
		// Sprite indices are looked up by name once per frame so the per-cell loop can use the
		// cheaper addSpriteUsingIndex.
		cellIndex = playInfo.spriteSheets[0].getSpriteIndex("matrixcell_empty");
		cellGlowIndex = playInfo.spriteSheets[1].getSpriteIndex("matrixcell_fill");
		widgetIndex = playInfo.spriteSheets[2].getSpriteIndex("whiteblock");
		
		imgIndex = playInfo.spriteSheets[3].getSpriteIndex("drawButton3");
		
		info=Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
		
		jButton obj;
		
		obj = matrixDisplayInfo.matrixButtonList[0];
		int onceLabelIndex = 0;
		if(info.onceOffFlag == true)
		{
			onceLabelIndex = 1;
		}
		playInfo.spriteSheets[1].addSprite(onceLabel[onceLabelIndex], 
												(int)obj.sX, (int)obj.sY, 
												(uint)obj.sW, (uint)obj.sH, 
												palette.white, 
												0.0f);
		// Each set bit in buttonFade.mask requests one fading copy of that button's sprite. The
		// bit is cleared at once, so each request produces a single fade rather than one every
		// frame.
		if((buttonFade.mask & buttonFade.mask_loopButton) != 0)
		{
			buttonFade.mask &= ~buttonFade.mask_loopButton;
			buttonFade.addSprite(1, onceLabel[onceLabelIndex], 
												(int)obj.sX, 
												(int)obj.sY,
												(uint)obj.sW, (uint)obj.sH,
												palette.white,
												1000.0f, 4.0f);
		}
		playInfo.spriteSheets[3].addSprite("CircleGlass", (int)obj.sX, (int)obj.sY+20, 70, 70, palette.gcolr, 0.0f);
		
		if(info.rack != Globals.insBreakBeatIndex)
		{
			matrixDisplayInfo.sliderList[0].draw(playInfo, "PITCH_TextEng");
		}
		UIColor soundTypecg = new UIColor(1.0f,0.0f,0.0f,1.0f);
		int rackType = info.rack;
		
		if(rackType != Globals.insBreakBeatIndex)
		{
			obj = matrixDisplayInfo.matrixButtonList[2];
			playInfo.spriteSheets[1].addSprite("VOICE", 
													(int)obj.sX, (int)obj.sY, 
													(uint)obj.sW, (uint)obj.sH, 
													palette.white, 
													0.0f);			
			
			// Tints the VOICE_I overlay with the instrument's tile colour; the alpha set above
			// stays 1.
			JPGraphics.getTileColor(Globals.playInfo, info.rack, info.instrument, ref soundTypecg.R, ref soundTypecg.G, ref soundTypecg.B);
													
			playInfo.spriteSheets[2].addSprite("VOICE_I", 
													(int)obj.sX, (int)obj.sY, 
													(uint)obj.sW, (uint)obj.sH, 
													soundTypecg, 
													0.0f);
			
			if((buttonFade.mask & buttonFade.mask_voiceButton) != 0)
			{
				buttonFade.mask &= ~buttonFade.mask_voiceButton;
				buttonFade.addSprite(1, "VOICE", 
													(int)obj.sX, 
													(int)obj.sY,
													(uint)obj.sW, (uint)obj.sH,
													palette.white,
													1000.0f, 4.0f);
			}
			playInfo.spriteSheets[3].addSprite("CircleGlass", (int)obj.sX + 3, (int)obj.sY+8, 70, 70, palette.gcolr, 0.0f);
			
			obj = matrixDisplayInfo.matrixButtonList[3];
			playInfo.spriteSheets[1].addSprite("ECHO", 
													(int)obj.sX, (int)obj.sY, 
													(uint)obj.sW, (uint)obj.sH, 
													palette.white, 
													0.0f);	
			
			// Shows the effect number when FXType is positive, otherwise a dash.
			if(info.FXType > 0)
			{
				playInfo.textBank1.printfNumberString(info.FXType.ToString(), (int)obj.sX+16, (int)obj.sY+9, palette.black);
			}
			else
			{
				playInfo.textBank1.printf("-", (int)obj.sX+18, (int)obj.sY+8, palette.black);
			}

			if((buttonFade.mask & buttonFade.mask_echoButton) != 0)
			{
				buttonFade.mask &= ~buttonFade.mask_echoButton;
				buttonFade.addSprite(1, "ECHO", 
													(int)obj.sX, 
													(int)obj.sY,
													(uint)obj.sW, (uint)obj.sH,
													palette.white,
													1000.0f, 4.0f);
			}
			
			playInfo.spriteSheets[3].addSprite("CircleGlass", (int)obj.sX + 18, (int)obj.sY+20, 70, 70, palette.gcolr, 0.0f);
			
			obj = matrixDisplayInfo.matrixButtonList[4];
			// Globals.editType indexes the three-entry label array, so it must stay within 0 to 2.
			playInfo.spriteSheets[1].addSprite(label[Globals.editType], 
													(int)obj.sX, (int)obj.sY, 
													(uint)obj.sW, (uint)obj.sH, 
													palette.white, 
													0.0f);	
			
			if((buttonFade.mask & buttonFade.mask_modeButton) != 0)
			{
				buttonFade.mask &= ~buttonFade.mask_modeButton;
				buttonFade.addSprite(1,label[Globals.editType], 
													(int)obj.sX, 
													(int)obj.sY,
													(uint)obj.sW, (uint)obj.sH,
													palette.white,
													1000.0f, 4.0f);
			}

			playInfo.spriteSheets[3].addSprite("CircleGlass", (int)obj.sX + 15, (int)obj.sY, 70, 70, palette.gcolr, 0.0f);

		}
		
		obj = matrixDisplayInfo.matrixButtonList[1];
		playInfo.spriteSheets[1].addSprite("BACK ", (int)obj.sX, (int)obj.sY, (uint)obj.sW, (uint)obj.sH, palette.white, 0.0f);
		playInfo.spriteSheets[3].addSprite("RecGlass", (int)obj.sX+35, (int)obj.sY, (uint)obj.sW, (uint)obj.sH + 8, palette.gcolr, 0.0f);
		
		if((buttonFade.mask & buttonFade.mask_backButton) != 0)
		{
			buttonFade.mask &= ~buttonFade.mask_backButton;
			buttonFade.addSprite(1, "BACK ", (int)obj.sX, (int)obj.sY, 
												(uint)obj.sW, (uint)obj.sH, 
												palette.white, 1000.0f, 4.0f);
		}

		r = 0.0f; g = 0.0f; b = 0.0f;
		tileR = 0.0f; tileG = 0.0f; tileB = 0.0f;
		cr = 0.0f; cg = 0.0f; cb = 0.0f;
		
		xsrc = 0; ysrc = 0; cellWidth = 0; cellHeight = 0; PAD_X = 0; PAD_Y = 0;
		// Zeroed so getCellSize writes a fresh value each frame.
		largeCellHeight = 0;
		
		// Brightness multiplier for the whole grid; it scales every colour channel and alpha
		// below.
		float mod = Globals.matrixFade2;
		mod *= Globals.fade;
		
		int paletteXPos = 15;
		int paletteYPos = 90;
		
		uint fontScale = 8;
		
		PaletteScreen.getCellSize(playInfo.dataToSave.livePlay, ref cellWidth, ref largeCellHeight, ref PAD_X, ref PAD_Y, fontScale);
		
		// The width is forced to 80 and the height scaled by 1.3. matrixGraphicAndUIUpdate uses
		// the same 80 and 1.3 for its palette hit box at (15, 90).
		PAD_X = 80;
		
		PAD_Y = (uint)(PAD_Y * 1.3f);
		
		PaletteScreen.displayPaletteCell(false, playInfo, playInfo.editMatrixIndex, paletteXPos, paletteYPos, PAD_X + fontScale, largeCellHeight, PAD_X, PAD_Y, fontScale, mod);

		// The SOLO label's grey level follows fadeScaler, so it pulses between half and full
		// brightness.
		if(playInfo.soloSwitch == true)
		{
			UIColor pColor = new UIColor(Globals.fadeScaler,Globals.fadeScaler,Globals.fadeScaler, 1.0f);
			playInfo.spriteSheets[4].addSprite("SOLO", paletteXPos, paletteYPos + (int)PAD_Y/2 - 12, PAD_X, 20, pColor, 0.0f);
		}
		
		info=playInfo.dataToSave.livePlay.livePlayCellList[playInfo.editMatrixIndex];
		
		rackType = info.rack;
		int instrumentType = info.instrument;
		
		if(info.rack != Globals.insBreakBeatIndex)
		{
			// Centres the transpose number on a point w/3.5 across the slider by subtracting half
			// the text width; the y position is fixed at 167.
			string myStr = info.transpose.ToString();
			
			int strWidth = JPGraphics.JPFont_Numbers.GetTextWidth(myStr);
			
			int xOff = matrixDisplayInfo.sliderList[0].x + (int)(matrixDisplayInfo.sliderList[0].w / 3.5f) - strWidth / 2; 
			playInfo.textBank1.printfNumberString(myStr, xOff, 167, palette.black);
		}
		
		// Row count depends on the rack: drums use the instrument's sound count, breakbeat uses
		// instrument 0's count in one wide column, and the rest use player's grid. A count of zero
		// would divide by zero in the cellHeight line, and a count greater than screenHeight gives
		// a cell height of 0.
		if(info.rack == Globals.insDrumsIndex)
		{
            totalYSize = (uint)playInfo.player.rackBankInfoList[rackType].instrumentBankInfoList[instrumentType].soundBank.Count;
			xsrc=playInfo.player.xSize;
			
			cellWidth = 40;
			// With a 544-pixel height and 16 sounds, cells are 34 pixels apart and drawn 32 tall,
			// which leaves a 2-pixel gap.
			cellHeight = (uint)(Globals.screenHeight / totalYSize);
			
			PAD_X = cellWidth - 2;
			PAD_Y = cellHeight - 2;
		}
		else if(info.rack == Globals.insBreakBeatIndex)
		{
			
			totalYSize = (uint)playInfo.player.rackBankInfoList[rackType].instrumentBankInfoList[0].soundBank.Count;
			
			cellHeight = (uint)(Globals.screenHeight / totalYSize);
			
			// Breakbeat uses a single column as wide as all player columns together; with xSize 16
			// it is 640 pixels wide.
			xsrc=1;
			cellWidth = 40 * playInfo.player.xSize;
			PAD_X = cellWidth - 2;
			PAD_Y = cellHeight - 2;

		}
		else
		{
		
			totalYSize=playInfo.player.ySize;
			xsrc=playInfo.player.xSize;
			
			cellWidth = 40;
			cellHeight = (uint)MusicMatrix.Globals.screenHeight / totalYSize;
			
			PAD_X = cellWidth - 2;
			PAD_Y = cellHeight - 2;
		}
			
		// Stored on the cell so touch handling divides by exactly the geometry drawn here.
		info.cellWidth = cellWidth;
		info.cellHeight = cellHeight;
		info.xs = xsrc;
		info.ys = totalYSize;
		
		int matrixOffsetX = 0;
		int matrixOffsetY = 0;
		
		getMatrixScreenOffset(ref matrixOffsetX,ref matrixOffsetY);
		
		playInfo.player.filterMatrixView(playInfo,xsrc,totalYSize);
		
		// This column is highlighted in white when the cell is playing.
		uint cursorIndex = info.cursorPosition;
		
		float remainder;
		float remainder2;
		
		//each column
		for(xsrc=0; xsrc < info.xs; xsrc++)
		{
			bool shaded = false;
			
			// Automation level of this column. Outside automation mode, rows whose index is at or
			// past it get a bluish tint.
			float ya = info.automationData[(int)xsrc];
			
			//each row
			for(ysrc=0; ysrc < totalYSize; ysrc++)
			{
				// The cursor column of a playing cell is white, with alpha 0.7 on every fourth
				// column and 0.5 elsewhere.
				if(xsrc == cursorIndex && playInfo.dataToSave.livePlay.livePlayCellList[playInfo.editMatrixIndex].playStatus)
				{
					shaded = true;
					
					if(xsrc % 4 == 0)
					{
						b=1.0f;
						g=1.0f;
						r=1.0f;
						
                        f=0.7f;
					}
					else
					{
						b=1.0f;
						g=1.0f;
						r=1.0f;
						
                        f=0.5f;
					}
				}
				else
				{
					cr=0.0f;
					cg=0.0f;
					cb=0.0f;
					
					// Every fourth column gets a 0.4 grey base so beats group visually.
					if(xsrc % 4 == 0)
					{
						cr=cg=cb=0.4f;
					}
					
					r=cr;
					g=cg;
					b=cb;
					
					if(playInfo.automationSwitch == false)
					{
						// Example: on a black base, b becomes 0.3 and then 0.9, and r becomes
						// 0.27; on a grey column b is 1.2, which the clamp below cuts to 0.8.
						if(ysrc >= ya)
						{
							if(b==0)
							{
								b=0.3f;
							}
							b*=3.0f;
							r=b*0.3f;
						}
					}
					// Adds the per-cell glow from matrixRGBArray and clamps each channel to 0.8.
					// Large values, such as the 200/450 written on a trigger touch, therefore just
					// saturate. f, the mean of the channels, becomes the alpha.
					r+=playInfo.matrixRGBArray[xsrc, ysrc].r;
					g+=playInfo.matrixRGBArray[xsrc, ysrc].g;
					b+=playInfo.matrixRGBArray[xsrc, ysrc].b;
					
					float maxColor=0.8f;
					
					if(r>maxColor)
					{
						r=maxColor;
					}
					if(g>maxColor)
					{
						g=maxColor;
					}
					if(b>maxColor)
					{
						b=maxColor;
					}

					f = (r+b+g)/3.0f;
				}
				
				
				// A filled cell is fully opaque and takes the instrument's tile colour in draw
				// mode. In automation mode it is yellow.
				if(info.matrixArray[xsrc][ysrc].status == 1)
				{
					if(playInfo.automationSwitch==false)
					{
						f=1.0f;
						
						JPGraphics.getTileColor(playInfo, info.rack, info.instrument,ref tileR, ref tileG, ref tileB);
					}
					else
					{
						tileR = 1.0f;
						tileG = 1.0f;
						tileB = 0.0f;
					}
				}
				
				// In automation mode, rows from the level downward ramp red from 1 toward 0. With
				// ya 4 and 8 rows, row 4 gives 1.0, row 6 gives 0.5 and row 7 gives 0.25. Other
				// rows keep their earlier red, capped at 1.
				if(playInfo.automationSwitch == true && shaded == false)
				{
					g = 0;
					b = 0;
					
					if((int)ya <= (uint)ysrc)
					{
						r = ysrc - ya;
						
						r/= (totalYSize - ya);
						
						r = 1.0f - r;
						f = 1.0f;
					}
					if(r>1.0f)
					{
						r=1.0f;
					}
				}
					
				r*=mod;
				g*=mod;
				b*=mod;
				tileR*=mod;
				tileG*=mod;
				tileB*=mod;
			
				// Half the drawn size; the inner block is inset by half of this on each side. With
				// PAD_X 38, remainder is 19, the inset is 9 and the width is 19.
				remainder = (float)PAD_X/2;
				remainder2 = (float)PAD_Y/2;
				
				// Three paths follow. A filled cell in automation mode gets frame, ramp glow,
				// inner block and overlay. A filled cell in draw mode gets frame, tile glow and
				// overlay. An empty cell gets frame and glow. Each path records the colour it
				// drew, after mod, in current_r/g/b.
				if(info.matrixArray[xsrc][ysrc].status == 1)
				{
					if(playInfo.automationSwitch == true)
					{
						playInfo.spriteSheets[0].addSpriteUsingIndex(cellIndex, 
																	matrixOffsetX+(int)(xsrc*cellWidth), matrixOffsetY+(int)(ysrc*cellHeight), 
																	PAD_X, PAD_Y, 
																	0.0f, 1.0f, 0.0f, 1.0f, 
																	palette.cell[0], 0.0f);
						
						UIColor pColor;
						pColor = new UIColor(r,g,b,mod*f);
						
						playInfo.spriteSheets[1].addSpriteUsingIndex(cellGlowIndex, 
																	matrixOffsetX+(int)(xsrc*cellWidth), matrixOffsetY+(int)(ysrc*cellHeight), 
																	PAD_X, PAD_Y, 
																	0.0f, 1.0f, 0.0f, 1.0f, 
																	pColor, 0.0f);
						
						pColor = new UIColor(tileR,tileG,tileB,mod*1.0f);
						
						playInfo.spriteSheets[2].addSpriteUsingIndex(widgetIndex, 
																	matrixOffsetX+(int)(xsrc*cellWidth)+(int)remainder/2, 
																	matrixOffsetY+(int)(ysrc*cellHeight)+(int)remainder2/2, 
																	(uint)(PAD_X - remainder), 
																	(uint)(PAD_Y - remainder2), 
																	0.0f, 1.0f, 0.0f, 1.0f, 
																	pColor, 0.0f);
						
						pColor = new UIColor(1.0f,1.0f,1.0f,mod);
						
						playInfo.spriteSheets[3].addSpriteUsingIndex(imgIndex, 
																	matrixOffsetX+(int)(xsrc*cellWidth), matrixOffsetY+(int)(ysrc*cellHeight), 
																	PAD_X, PAD_Y, 
																	0.0f, 1.0f, 0.0f, 1.0f, 
																	pColor, 0.0f);
						
						playInfo.matrixRGBArray[xsrc, ysrc].current_r = r;
						playInfo.matrixRGBArray[xsrc, ysrc].current_g = g;
						playInfo.matrixRGBArray[xsrc, ysrc].current_b = b;
					}
					else
					{
						playInfo.spriteSheets[0].addSpriteUsingIndex(cellIndex, 
																	matrixOffsetX+(int)(xsrc*cellWidth), matrixOffsetY+(int)(ysrc*cellHeight), 
																	PAD_X, PAD_Y, 
																	0.0f, 1.0f, 0.0f, 1.0f, 
																	palette.cell[0], 0.0f);
						
						UIColor pColor;
					
						pColor = new UIColor(tileR,tileG,tileB,mod*f);
						

						playInfo.spriteSheets[1].addSpriteUsingIndex(cellGlowIndex, 
																	matrixOffsetX+(int)(xsrc*cellWidth), matrixOffsetY+(int)(ysrc*cellHeight), 
																	PAD_X, PAD_Y, 
																	0.0f, 1.0f, 0.0f, 1.0f, 
																	pColor, 0.0f);
						
						pColor = new UIColor(1.0f,1.0f,1.0f,mod);
						
						playInfo.spriteSheets[3].addSpriteUsingIndex(imgIndex, 
																	matrixOffsetX+(int)(xsrc*cellWidth), matrixOffsetY+(int)(ysrc*cellHeight), 
																	PAD_X, PAD_Y, 
																	0.0f, 1.0f, 0.0f, 1.0f, 
																	pColor, 0.0f);
						
						playInfo.matrixRGBArray[xsrc, ysrc].current_r = tileR;
						playInfo.matrixRGBArray[xsrc, ysrc].current_g = tileG;
						playInfo.matrixRGBArray[xsrc, ysrc].current_b = tileB;
						
					}
				}
				else
				{
					playInfo.spriteSheets[0].addSpriteUsingIndex(cellIndex, 
															matrixOffsetX+(int)(xsrc*cellWidth), matrixOffsetY+(int)(ysrc*cellHeight), 
															PAD_X, PAD_Y, 
															0.0f, 1.0f, 0.0f, 1.0f, 
															palette.cell[0], 0.0f);
												
					UIColor pColor;
												
					pColor = new UIColor(r,g,b,mod*f);
												
					playInfo.spriteSheets[1].addSpriteUsingIndex(cellGlowIndex, 
																	matrixOffsetX+(int)(xsrc*cellWidth), matrixOffsetY+(int)(ysrc*cellHeight), 
																	PAD_X, PAD_Y, 
																	0.0f, 1.0f, 0.0f, 1.0f, 
																	pColor, 0.0f);
					
					playInfo.matrixRGBArray[xsrc, ysrc].current_r = r;
					playInfo.matrixRGBArray[xsrc, ysrc].current_g = g;
					playInfo.matrixRGBArray[xsrc, ysrc].current_b = b;
				}
			}
		}
	}
	
		/// <summary>
		/// Handles one frame of input: it resets readiness flags, advances the glow, updates the
		/// pitch slider, and then maps each touch to the palette cell and to a grid cell. A visible
		/// message box stops it after the glow step.
		/// </summary>
		public static void matrixGraphicAndUIUpdate(PlaybackInfo playInfo)
	{
		int i;
		
		//clean up matrix glow if no touch
		if(playInfo.touchDataList.Count == 0)
		{
			// With no touches, no cell stays marked ready to edit.
			for(i=0;i<playInfo.readyToEditMatrix.Length;i++)
			{
				playInfo.readyToEditMatrix[i] = false;
			}
		}
		
		playInfo.player.processMatrixGlow(playInfo, playInfo.matrixProcessGlowList);
		
		if(Globals.messageBox)
		{
			return;
		}

		MatrixInfo dataInfo = playInfo.dataToSave.livePlay.livePlayCellList[playInfo.editMatrixIndex];

		int rackType = dataInfo.rack;
		int instrumentType = dataInfo.instrument;
		
		string rackLabel = playInfo.player.rackBankInfoList[rackType].instrumentBankInfoList[instrumentType].name;
		
		if(dataInfo.rack != Globals.insBreakBeatIndex)
		{
			matrixDisplayInfo.sliderList[0].update(playInfo);
			
			// The slider value is truncated to an int and saved as the cell's transpose, which
			// matrixDraw then prints.
			playInfo.dataToSave.livePlay.livePlayCellList[playInfo.editMatrixIndex].transpose = (int)matrixDisplayInfo.sliderList[0].current;
		}

		float x=0;
		float y=0;
		int fingerID=0;
		int fIndex=0;

		if(playInfo.onUI==false)
		{
			if(playInfo.touchDataList.Count==0)
			{
				MatrixDisplay.resetTouch();
			}
			
			foreach(TouchData it in playInfo.touchDataList)
			{
				bool isDrawing = false;
				bool isScrollingMatrix = false;
			
				fingerID = it.ID;
				
				// A negative index means the finger has no slot, and the touch is ignored.
				fIndex = Globals.getFingerIDIndex(fingerID);
					
				if(fIndex >= 0)
				{
					// The platform's touch coordinates run from -0.5 to 0.5, so adding 0.5 maps
					// them to 0 to 1 before scaling to pixels. X = 0 at width 960 and scale 1
					// gives 480.
					playInfo.player.pointX[fIndex] = (int)((it.X+0.5f) * Globals.actualScreenWidth/Globals.screenScaleX);
					playInfo.player.pointY[fIndex] = (int)((it.Y+0.5f) * Globals.actualScreenHeight/Globals.screenScaleY);
					
					x = playInfo.player.pointX[fIndex];
					y = playInfo.player.pointY[fIndex];

					// The 2-pixel nudge affects only the hit tests; x and y keep the un-nudged
					// point for tutorial entries.
					playInfo.player.pointX[fIndex] += 2;
					playInfo.player.pointY[fIndex] += 2;

					
					bool inPalette = false;
					
					int cellIndex = 0;
					
					//palette cells
					
					int paletteXPos = 15;
					int paletteYPos = 90;
					
					uint cellWidth=0;
					uint largeCellHeight=0;
					uint padX=0;
					uint padY=0;
					uint fontScale = 8;
                    
                    PaletteScreen.getCellSize(playInfo.dataToSave.livePlay, ref cellWidth, ref largeCellHeight, ref padX, ref padY, fontScale);
					
					padY = (uint)(padY * 1.3f);
					// Unlike matrixDraw, this step also scales the cell height by 1.3 before
					// passing it to updatePaletteCell.
					largeCellHeight = (uint)(largeCellHeight * 1.3f);
					
					padX = 80;
					
					if(playInfo.player.pointX[fIndex] >= paletteXPos && 
						playInfo.player.pointX[fIndex] < paletteXPos + (int)padX &&
						playInfo.player.pointY[fIndex] >= paletteYPos &&
						playInfo.player.pointY[fIndex] < paletteYPos + (int)padY)
					{
						inPalette = true;
					}
					
					PaletteScreen.updatePaletteCell(playInfo, fIndex, fingerID, it, playInfo.editMatrixIndex, paletteYPos,
										largeCellHeight, inPalette, 0, 0,
										ref cellIndex, true);


                	
					// Only Down and Move reach the grid. Any other status leaves both flags false,
					// which resets the finger's drawing state below.
					if(it.Status == TouchStatus.Down || it.Status == TouchStatus.Move)
					{
						isScrollingMatrix = true;
						
						int gridX = 0, gridY = 0;
						getMatrixScreenOffset(ref gridX, ref gridY);
						playInfo.player.pointX[fIndex] -= gridX;
						playInfo.player.pointY[fIndex] -= gridY;
						
						// Uses the cell size and screen offset that matrixDraw draws with. A point
						// left of or above the grid goes negative, and the uint cast makes it huge,
						// so the bounds checks reject it.
						uint cellX = (uint)playInfo.player.pointX[fIndex] / dataInfo.cellWidth;
						uint cellY = (uint)playInfo.player.pointY[fIndex] / dataInfo.cellHeight;

						if(cellX < dataInfo.xs)
						{
							if(cellY < dataInfo.ys)
							{
								// Drawing is enabled only by a Down inside the grid, so a stroke
								// that starts outside never edits cells.
								if(it.Status == TouchStatus.Down && playInfo.editMatrixFlag[fIndex] == false)
								{
									InstrumentTrigger.initXY(fIndex);
								
									playInfo.editMatrixFlag[fIndex] = true;
								}
								
								if(Globals.editType == Globals.EDIT_TRIGGER_AUDIO_ONLY)
								{

									if(dataInfo.rack != Globals.insBreakBeatIndex && it.Status == TouchStatus.Down)
									{
										// The row is passed counted from the bottom: with ys 8,
										// cellY 7 gives 1 and cellY 0 gives 8.
										InstrumentTrigger.checkAddInstrument(playInfo, dataInfo, cellX, dataInfo.ys-cellY, fIndex);
										
										playInfo.matrixRGBArray[cellX, cellY].r = 200.0f;
										playInfo.matrixRGBArray[cellX, cellY].g = 450.0f;
									}
								}
								else
								{
					
									if(playInfo.editMatrixFlag[fIndex] == true)
									{
										
										if(playInfo.automationSwitch == false)
										{
											
											// The first cell of a stroke fixes the stroke's action
											// for every cell it crosses: an empty first cell makes
											// the stroke fill, a filled one makes it erase.
											if(playInfo.player.lastDrawStatus[fIndex] == false)
											{
												playInfo.player.lastDrawStatus[fIndex] = true;
												
												playInfo.player.lastDrawType[fIndex] = 1 - dataInfo.matrixArray[cellX][cellY].status;
											}

											int lastStatus = dataInfo.matrixArray[cellX][cellY].status;
											
											dataInfo.matrixArray[cellX][cellY].status = playInfo.player.lastDrawType[fIndex];

											isDrawing = true;
											
											// Tutorial entries and ActiveCount change only when a
											// cell actually flips, so dragging over cells already
											// in the target state counts nothing twice.
											if(playInfo.player.lastDrawType[fIndex] != lastStatus)
											{
												
												if(playInfo.player.lastDrawType[fIndex] == 1)
												{
													
													tutorial.createEntry(x,y, tutorial.widget.matrixBit, tutorial.action.on);
												}
												else
												{
													
													tutorial.createEntry(x,y, tutorial.widget.matrixBit, tutorial.action.off);
												}
												
												tutorial.addValue((float)cellX);
												tutorial.addValue((float)cellY);
												
												
												tutorial.setEndXY(x,y);
												
												tutorial.finishEntry("");
												
												if(playInfo.player.lastDrawType[fIndex] == 1)
												{
													dataInfo.ActiveCount++;
												}
												else
												{
													dataInfo.ActiveCount--;
												}
											
											}
										}
										else
										{
											uint currentAutomationLevel = dataInfo.automationData[(int)cellX];
											
											// The touched row becomes the column's automation
											// level; a tutorial entry is made only when the level
											// changes.
											dataInfo.automationData[(int)cellX] = cellY;
											
											if(currentAutomationLevel != cellY)
											{
												tutorial.createEntry(x,y, tutorial.widget.automation, tutorial.action.on);
												tutorial.addValue((float)cellX);
												tutorial.addValue((float)cellY);
												
												
												tutorial.finishEntry("");
											}

											isDrawing=true;
										}
									}
								}
							}
							
						}
					}
					
					// In trigger mode isDrawing stays false, so the edit flag is cleared every
					// frame and each trigger needs a fresh Down.
					if(isDrawing==false)
					{
						playInfo.editMatrixFlag[fIndex]=false;
						Globals.clearFingerID("m", fingerID);
					}

					// Clearing lastDrawStatus when the finger stops lets the next stroke pick its
					// own fill or erase action.
					if(isScrollingMatrix == false)
					{
						playInfo.player.lastDrawStatus[fIndex] = false;
						Globals.clearFingerID("m2", fingerID);
					}

				}
				
				
			}
		}
	}
		
	}
}
