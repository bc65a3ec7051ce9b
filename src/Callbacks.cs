/*
 * Touch and menu handlers for the matrix editor and live-play screen. Each one changes shared
 * state in Globals and Globals.playInfo instead of returning a result. Most handlers OR a bit into
 * buttonFade.mask to fade the pressed button, and many log the press to the tutorial with
 * createEntry at the button's centre, then addValue, then finishEntry. Menus are built on
 * playInfo.UIScene and kept in Globals so a later press can close them, and the instruments and
 * effects menus are never left open together. The stop-all and once-off handlers only set flags,
 * which audioUpdate acts on during its next pass.
 */
using Sce.PlayStation.Core;
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;

using Sce.PlayStation.HighLevel.UI;


namespace MusicMatrix
{
	public class Callbacks : PlaybackInfo
	{
	    /// <summary>
	    /// Toggles once-off for the matrix being edited. If that matrix is playing, its stopFlag
	    /// follows the new value, so turning once-off on makes audioUpdate drop it at the next wrap
	    /// to step 0, and turning it off cancels that pending stop. The tutorial value is 1 for on
	    /// and 0 for off.
	    /// </summary>
	    public static void onceOffCallback(object sender, TouchEventArgs e)
		{
			MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
			


			mi.onceOffFlag = !mi.onceOffFlag;
			
			buttonFade.mask = buttonFade.mask | buttonFade.mask_loopButton;
			if(mi.playStatus == true)
			{
				mi.stopFlag = mi.onceOffFlag;
			}
			
			// The tutorial entry is placed at the centre of button 0, which is recorded as the
			// loop button widget.
			float posX = matrixDisplayInfo.matrixButtonList[0].sX + matrixDisplayInfo.matrixButtonList[0].sW / 2.0f;
			float posY = matrixDisplayInfo.matrixButtonList[0].sY + matrixDisplayInfo.matrixButtonList[0].sH / 2.0f;
			tutorial.createEntry(posX, posY, tutorial.widget.loopButton, tutorial.action.press);
			
			if(mi.onceOffFlag)
			{
				tutorial.addValue(1);
			}
			else
			{
				tutorial.addValue(0);
			}
			
			tutorial.finishEntry("");
		}



	    public static void paletteOptionsCallback(object sender, TouchEventArgs e)
		{
			// paletteButton
			
			if(Globals.contextMenu != null)
			{
                Globals.contextMenu.close(ref Globals.playInfo.UIScene);
                Globals.contextMenu = null;
			}
			
			// Touches already gathered are cleared so they are not carried into the menu that
			// opens next.
			Globals.playInfo.touchDataList.Clear();
			
			buttonFade.mask = buttonFade.mask | buttonFade.mask_menuButton;
			
			UIColor red = new UIColor(1, 0.0f, 0.0f, 1.0f);

			
			// The options panel is 170 wide and as tall as the actual screen.
			Globals.optionsMenu = new OptionsMenu(ref Globals.playInfo.UIScene, "Options", "OPTIONS1", red, -8, 0, 170, (int)(Globals.actualScreenHeight*1.0f), 0, 0, 100, (int)(Globals.actualScreenHeight*1.0f));
		}

	    /// <summary>
	    /// Toggles on Globals.stopStatus. The first press saves every playing matrix in
	    /// resumePlayingList, marks each one to stop, and sets stopAllPlayingFlag so audioUpdate
	    /// silences all players. If nothing is playing, nothing changes and stopStatus stays false.
	    /// The second press sets both the stop and resume flags, so audioUpdate silences everything
	    /// and then restarts the saved matrices.
	    /// </summary>
	    public static void StopAllCallback(object sender, TouchEventArgs e)
		{
			// stop all audio
			if(!Globals.stopStatus)
			{
				// A new list replaces the old one, so a resume restarts only what was playing at
				// the most recent stop.
				Globals.playInfo.dataToSave.livePlay.resumePlayingList = new List<MatrixInfo>();
				int i;
				int playingMatrixCount = Globals.playInfo.dataToSave.livePlay.matrixPlayingList.Count;
				if(playingMatrixCount > 0)
				{
					for(i=0;i<playingMatrixCount;i++)
					{
						Globals.playInfo.dataToSave.livePlay.matrixPlayingList[i].triggerStop = true;
						Globals.playInfo.dataToSave.livePlay.resumePlayingList.Add(Globals.playInfo.dataToSave.livePlay.matrixPlayingList[i]);
					}
					Globals.stopStatus = true;
					Globals.stopAllPlayingFlag = true;
					buttonFade.mask = buttonFade.mask | buttonFade.mask_stopButton;
				}

			}
			else
			{
				Globals.stopAllPlayingFlag = true;
				Globals.resumePlayingFlag = true;
				Globals.stopStatus = false;
				buttonFade.mask = buttonFade.mask | buttonFade.mask_playButton;
			}
		}


	    /// <summary>
	    /// Opens a file dialog chosen by an exact, case-sensitive ID: "Load", "Save", "Delete" or
	    /// "LoadTutorial". An already open file menu is closed first. An unknown ID logs a message
	    /// and returns false without assigning a new menu to Globals.fileMenu.
	    /// </summary>
	    public static bool LoadSaveCallback(string ID)
		{
			
			if(Globals.fileMenu != null)
			{
                Globals.fileMenu.close(ref Globals.playInfo.UIScene);
			}
			
			fileList fileMenu = null;
			UIColor red = new UIColor(1, 0.0f, 0.0f, 1.0f);
			
			Globals.playInfo.touchDataList.Clear();
			
			if(ID == "Load")
			{
                fileMenu = new fileList(ref Globals.playInfo.UIScene, "Load File", "LOAD", red);
            }
			else if(ID == "Save")
			{
                fileMenu = new fileList(ref Globals.playInfo.UIScene, "Save File", "SAVE", red);
            }
			else if(ID == "Delete")
			{
                fileMenu = new fileList(ref Globals.playInfo.UIScene, "Delete File", "DELETE", red);
            }
			else if(ID == "LoadTutorial")
			{
                fileMenu = new fileList(ref Globals.playInfo.UIScene, "Load Tutorial", "LOADTUTORIAL", red);
            }
			else
			{
				jConsole.WriteLine("Unknown file request (LoadSaveCallback)");
				return false;
			}
			
			Globals.fileMenu = fileMenu;
			
			return(true);
		}
		
		
	    /// <summary>
	    /// Passes the edited matrix index to PaletteScreen.initScreenSwap, then logs the back press
	    /// with that index as its tutorial value.
	    /// </summary>
	    public static void exitMatrixScreen(object sender, TouchEventArgs e)
		{
			PaletteScreen.initScreenSwap(Globals.playInfo, Globals.playInfo.editMatrixIndex);
			
			buttonFade.mask = buttonFade.mask | buttonFade.mask_backButton;
			
			float posX = matrixDisplayInfo.matrixButtonList[1].sX + matrixDisplayInfo.matrixButtonList[1].sW / 2.0f;
			float posY = matrixDisplayInfo.matrixButtonList[1].sY + matrixDisplayInfo.matrixButtonList[1].sH / 2.0f;
			tutorial.createEntry(posX, posY, tutorial.widget.exitMatrixEditor, "");
			tutorial.addValue(Globals.playInfo.editMatrixIndex);
			tutorial.finishEntry("");
		}

	    /// <summary>
	    /// Toggles the instruments menu, which is half the screen width. Opening it first closes
	    /// the effects menu, since both panels use the same origin. The tutorial value is 1 when
	    /// opened and 0 when closed.
	    /// </summary>
	    public static void matrixInstrumentMenu(object sender, TouchEventArgs e)
		{
			Globals.playInfo.touchDataList.Clear();
			float posX = matrixDisplayInfo.matrixButtonList[2].sX + matrixDisplayInfo.matrixButtonList[2].sW / 2.0f;
			float posY = matrixDisplayInfo.matrixButtonList[2].sY + matrixDisplayInfo.matrixButtonList[2].sH / 2.0f;
			tutorial.createEntry(posX, posY, tutorial.widget.instrumentButton, tutorial.action.on);
			
			
			buttonFade.mask = buttonFade.mask | buttonFade.mask_voiceButton;
			if(Globals.instrumentsMenu == null)
			{
				// make sure effects menu is closed
				if(Globals.effectsMenu != null)
				{
					Globals.effectsMenu.close(ref Globals.playInfo.UIScene);
					Globals.effectsMenu = null;
				}


				UIColor red = new UIColor(1, 0.0f, 0.0f, 1.0f);
				
                Globals.instrumentsMenu = new InstrumentsMenu(ref Globals.playInfo.UIScene, "Instruments", "INST1", red, -8, 0, (int)((Globals.actualScreenWidth*0.5f)), (int)(Globals.actualScreenHeight*1.0f), 0, 0, 100, (int)(Globals.actualScreenHeight*1.0f));
				tutorial.addValue(1);
			}
			else
			{
                Globals.instrumentsMenu.close(ref Globals.playInfo.UIScene);
                Globals.instrumentsMenu = null;
                tutorial.addValue(0);
            }
			
			tutorial.finishEntry(tutorial.action.off);
		}

	    /// <summary>
	    /// Mirror of matrixInstrumentMenu for the 320-wide effects panel. Opening it closes the
	    /// instruments menu.
	    /// </summary>
	    public static void matrixEffectsMenu(object sender, TouchEventArgs e)
		{
			Globals.playInfo.touchDataList.Clear();
			float posX = matrixDisplayInfo.matrixButtonList[3].sX + matrixDisplayInfo.matrixButtonList[3].sW / 2.0f;
			float posY = matrixDisplayInfo.matrixButtonList[3].sY + matrixDisplayInfo.matrixButtonList[3].sH / 2.0f;
			tutorial.createEntry(posX, posY, tutorial.widget.echoButton, tutorial.action.on);
			
			
			buttonFade.mask = buttonFade.mask | buttonFade.mask_echoButton;
			if(Globals.effectsMenu == null)
			{
				// make sure instruments menu is closed
				if(Globals.instrumentsMenu != null)
				{
					Globals.instrumentsMenu.close(ref Globals.playInfo.UIScene);
					Globals.instrumentsMenu = null;
				}
				


				UIColor red = new UIColor(1, 0.0f, 0.0f, 1.0f);
				
                Globals.effectsMenu = new EffectsMenu(ref Globals.playInfo.UIScene, "Effects", "EFFECTS", red, -8, 0, 320, (int)(Globals.actualScreenHeight*1.0f), 0, 0, 100, (int)(Globals.actualScreenHeight*1.0f));
				tutorial.addValue(1);
			}
			else
			{
                Globals.effectsMenu.close(ref Globals.playInfo.UIScene);
                Globals.effectsMenu = null;
				tutorial.addValue(0);
			}

			tutorial.finishEntry(tutorial.action.off);
		}
		
		
		
	    /// <summary>
	    /// Cycles Globals.editType by one per press and wraps from past EDIT_LAST_TYPE back to
	    /// EDIT_ONLY. Presses on break-beat matrices are ignored. automationSwitch ends up true
	    /// only when a non-drum matrix lands on EDIT_AUTOMATION.
	    /// </summary>
	    public static void editMatrixModeCallback(object sender, TouchEventArgs e)
		{
			MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
			int rack = mi.rack;

			if(rack != Globals.insBreakBeatIndex)
			{
				buttonFade.mask = buttonFade.mask | buttonFade.mask_modeButton;
				float posX = matrixDisplayInfo.matrixButtonList[4].sX + matrixDisplayInfo.matrixButtonList[4].sW / 2.0f;
				float posY = matrixDisplayInfo.matrixButtonList[4].sY + matrixDisplayInfo.matrixButtonList[4].sH / 2.0f;
				tutorial.createEntry(posX, posY, tutorial.widget.editMatrixModeButton, tutorial.action.on);
				
				Globals.editType++;
				Globals.playInfo.automationSwitch = false;
				if(Globals.editType == Globals.EDIT_AUTOMATION)
				{
	
					
					// Drum matrices skip the automation mode, so one press advances editType by
					// two.
					if(rack == Globals.insDrumsIndex)
                    {
						Globals.editType++;
					}
                    else
					{
						Globals.playInfo.automationSwitch = true;
					}
				}
                // This wrap check runs after the drum skip, so skipping past the last type still
                // wraps to EDIT_ONLY.
                if(Globals.editType > Globals.EDIT_LAST_TYPE)
                {
                    Globals.editType = Globals.EDIT_ONLY;
                }
				
				tutorial.addValue(Globals.editType);
				tutorial.finishEntry("");
			}
		}		

	}
}
