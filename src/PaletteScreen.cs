/*
 * Runs the palette view, a grid of cells where each cell is one matrix of the live-play list,
 * together with a stop/play button, a menu button and a tempo slider. playerWidgetInit builds the
 * UI scene and registers both buttons in paletteDisplayInfo.paletteButtonList, and paletteDraw
 * later reads index 0 as stop/play and index 1 as menu. Each frame, paletteGraphicAndUIUpdate maps
 * every touch to a cell index and hands it to updatePaletteCell. That method runs a per-finger
 * state machine over Down, Move and Up: a tap toggles play, a 300–1000 ms hold arms the cell and
 * opens a context menu, a vertical drag switches to volume editing, and releasing an armed cell
 * starts the zoom transition. The state is shared through static PaletteDisplay fields, per-finger
 * arrays on PlaybackInfo and Globals.contextMenu, and paletteDraw turns it into sprites.
 */
using System;
using System.Xml.Serialization;
using System.Runtime;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix {
	/// <summary>
	/// Every member is static and works on the PlaybackInfo passed in, on Globals.playInfo, or on
	/// the static display state.
	/// </summary>
	public class PaletteScreen : PlaybackInfo {

		public static string stopText = "STOP";

		/// <summary>
		/// Attached to both palette buttons; on any touch event it replaces the sender's Name
		/// ("STOP" or "OPTIONS") with "hit". The sender must be a UI Button.
		/// </summary>
		public static void buttonReceive( object sender, Sce.PlayStation.HighLevel.UI.TouchEventArgs e ){
			Sce.PlayStation.HighLevel.UI.Button button = sender as Sce.PlayStation.HighLevel.UI.Button;
			button.Name = "hit";
		}

		/// <summary>
		/// Creates a fresh UI scene and the two palette buttons. paletteButtonList is cleared first
		/// so repeated calls do not pile up entries. The order of the Add calls fixes the indices
		/// that paletteDraw relies on.
		/// </summary>
		public static void playerWidgetInit( PlaybackInfo playInfo ) {
			matrixPlayer player = playInfo.player;
			playInfo.UIScene = new Sce.PlayStation.HighLevel.UI.Scene();
			int xOffset = 0;
			int yOffset = 0;
			getPaletteScreenOffset( ref xOffset, ref yOffset );

			player.paletteScreenButton = new jSampleButton2[ 10 ];

			paletteDisplayInfo.paletteButtonList.Clear();
			jButton button = null;

			// Stop/play button, an 80x80 square 95 pixels in from the right edge; it is index 0 in
			// both paletteButtonList and paletteScreenButton.
			button = new jButton( 1, Globals.screenWidth-95, 370, 80, 80 );
			paletteDisplayInfo.paletteButtonList.Add( button );
			player.paletteScreenButton[ 0 ] = new jSampleButton2( (int) button.bX, (int) button.bY, (int) button.bW, (int) button.bH, ref playInfo.UIScene );
			player.paletteScreenButton[ 0 ].setCallback( Callbacks.StopAllCallback );
			player.paletteScreenButton[ 0 ].imageButton.Name = "STOP";
			// A filter colour with alpha 0 leaves the widget background invisible; paletteDraw
			// draws the visible STOP/PLAY artwork as sprites at the button's position.
			player.paletteScreenButton[ 0 ].imageButton.BackgroundFilterColor = new UIColor( 1, 0, 1, 0 );
			player.paletteScreenButton[ 0 ].SetText( "" );
			player.paletteScreenButton[ 0 ].imageButton.TouchEventReceived += buttonReceive;

			float buttonW = 310;
			float buttonH = 50;
			// Menu button, 310x50; it is index 1 in both lists.
			button = new jButton( 3, -192, 25, buttonW, buttonH );
			paletteDisplayInfo.paletteButtonList.Add( button );
			player.paletteScreenButton[ 1 ] = new jSampleButton2( (int) button.bX, (int) button.bY, (int) button.bW, (int) button.bH, ref playInfo.UIScene );
			player.paletteScreenButton[ 1 ].setCallback( Callbacks.paletteOptionsCallback );
			player.paletteScreenButton[ 1 ].imageButton.Name = "OPTIONS";
			player.paletteScreenButton[ 1 ].imageButton.BackgroundFilterColor = new UIColor( 1, 0, 1,0);
			player.paletteScreenButton[ 1 ].SetText( "" );
			player.paletteScreenButton[ 1 ].imageButton.TouchEventReceived += buttonReceive;

			// Only the first two of the ten paletteScreenButton slots are filled, and buttonCount
			// records that.
			player.buttonCount = 2;

			// The buttons were added to the new scene, so they only receive touches once this
			// scene is made current.
			Sce.PlayStation.HighLevel.UI.UISystem.SetScene( playInfo.UIScene, null );
		}

		/// <summary>
		/// Takes the ID of the cell at mIndex, resolves it back to a list index with
		/// getIndexUsingID and reads that entry's volume. Returns 0 when the ID lookup fails.
		/// mIndex must be a valid index into livePlayCellList.
		/// </summary>
		public static float getMatrixVolume( PlaybackInfo playInfo, int mIndex ) {
			bool res = false;
			int i = -1;
			string id = Globals.playInfo.dataToSave.livePlay.livePlayCellList[ mIndex ].ID;
			res = Globals.playInfo.dataToSave.livePlay.getIndexUsingID( Globals.playInfo.dataToSave.livePlay.livePlayCellList, id, ref i );
			if ( res ) {
				return Globals.playInfo.dataToSave.livePlay.livePlayCellList[ i ].volume;
			}
			return 0;
		}

		/// <summary>
		/// Uses the same ID lookup as getMatrixVolume and does nothing when the lookup fails. The
		/// value is stored as given; updatePaletteCell clamps it to 0..1 before calling.
		/// </summary>
		public static void setMatrixVolume( PlaybackInfo playInfo, int mIndex, float newVolume ) {
			bool res = false;
			int i = -1;
			string id = Globals.playInfo.dataToSave.livePlay.livePlayCellList[ mIndex ].ID;
			res = Globals.playInfo.dataToSave.livePlay.getIndexUsingID( Globals.playInfo.dataToSave.livePlay.livePlayCellList, id, ref i );
			if ( res ) {
				Globals.playInfo.dataToSave.livePlay.livePlayCellList[ i ].volume = newVolume;
			}
		}

		/// <summary>
		/// Prepares the zoom from the palette into a cell. Source and current zoom positions both
		/// start at the screen centre, which makes getPaletteScreenOffset return the unshifted grid
		/// origin. While transitionFlag is set, updatePaletteCell ignores all touches.
		/// </summary>
		public static void initScreenSwap( PlaybackInfo playInfo, int cell ) {
			uint w = 0;
			uint h = 0;
			uint dw = 0;
			uint dh = 0;
			uint borderSize = 8;

			LivePlay lp = Globals.playInfo.dataToSave.livePlay;
			getCellSize( lp, ref w, ref h, ref dw, ref dh, borderSize );

			//setup the laying of the zoom animation
			paletteDisplayInfo.zoomCurrentPosX = Globals.screenWidth / 2;
			paletteDisplayInfo.zoomCurrentPosY = Globals.screenHeight / 2;
			paletteDisplayInfo.zoomSourcePosX = paletteDisplayInfo.zoomCurrentPosX;
			paletteDisplayInfo.zoomSourcePosY = paletteDisplayInfo.zoomCurrentPosY;

			playInfo.editMatrixIndex = cell;

			Globals.transitionFlag = true;
			Globals.transitionState = 0;
		}

		/// <summary>
		/// Flips the pending play/stop request of a matrix. On a playing matrix, the first call
		/// requests a stop and a second call cancels it by requesting play. On a matrix that is not
		/// playing, stopFlag is flipped the other way and resumeTriggered is raised. paletteDraw
		/// consumes resumeTriggered to clear Globals.stopStatus. triggerPlay and triggerStop are
		/// one-shot flags that displayPaletteCell consumes to show a fading icon.
		/// </summary>
		public static void toggleMatrixOnOff( PlaybackInfo playInfo, int mIndex) {
			bool res = false;
			int i = -1;
			MatrixInfo testMatrix = Globals.playInfo.dataToSave.livePlay.livePlayCellList[ mIndex ];
			string id = Globals.playInfo.dataToSave.livePlay.livePlayCellList[ mIndex ].ID;
			res = Globals.playInfo.dataToSave.livePlay.getIndexUsingID( Globals.playInfo.dataToSave.livePlay.livePlayCellList, id, ref i );
			testMatrix = Globals.playInfo.dataToSave.livePlay.livePlayCellList[ i ];
			if ( res ) {
				if ( testMatrix.playStatus ) {
					if ( testMatrix.stopFlag == false ) {
						testMatrix.triggerStop = true;
						testMatrix.stopFlag = true;
					} else {
						testMatrix.triggerPlay = true;
						testMatrix.stopFlag = false;
					}
				} else {
					//need this to enable the start/stop button
					if ( res ) {
						Globals.resumeTriggered = true;
						if (testMatrix.stopFlag) {
							testMatrix.triggerPlay = true;
							testMatrix.stopFlag = false;
						} else {
							testMatrix.triggerStop = true;
							testMatrix.stopFlag = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Per-frame input handler for the palette. It updates glows and the tempo slider, then
		/// converts each tracked touch into a grid cell and acts on the context-menu request that
		/// updatePaletteCell returns.
		/// </summary>
		public static void paletteGraphicAndUIUpdate( PlaybackInfo playInfo ) {
			uint w = 0;
			uint h = 0;
			uint dw = 0;
			uint dh = 0;
			uint borderSize = 8;
			bool onUIFlagSave = playInfo.onUI;

			// Glow processing runs before the message-box check, so glows keep animating while a
			// message box blocks input.
			playInfo.player.processMatrixGlow( playInfo, playInfo.matrixProcessGlowList );

			if ( Globals.messageBox ) {
				return;
			}

			// With no fingers down, every armed flag is cleared, so no cell is left drawn with the
			// red armed border.
			if ( playInfo.touchDataList.Count == 0 ) {
				for (int i=0;i<playInfo.readyToEditMatrix.Length;i++) {
					playInfo.readyToEditMatrix[ i ] = false;
				}
			}

			// When the slider's update returns true, its current value, truncated to int, becomes
			// the tempo.
			bool stopTriggered = paletteDisplayInfo.sliderList[ 0 ].update( playInfo );
			if ( stopTriggered ) {
				audioUpdateClass.setTempo((int)paletteDisplayInfo.sliderList[0].current);
			}

			if ( playInfo.onUI==true ) {
				// While a finger is on the UI, the hold timers are reset, so a hold cannot build
				// up time across a UI touch. They are reset from stopwatch, which the hold checks
				// read.
				for (int i=0;i<playInfo.editMatrixTimer.Length;i++) {
					playInfo.editMatrixTimer[ i ] = playInfo.stopwatch.ElapsedMilliseconds;
				}
				return;
			} else {
				// onUIFlagSave holds onUI from entry, so the frame is also skipped when onUI was
				// set then and has been cleared during this call.
				if (onUIFlagSave==true) {
					return;
				}
			}

			int editMode = 0;
			int pf = 0;
			int s;
			matrixPlayer player = playInfo.player;

			foreach ( TouchData wtd in playInfo.touchDataList ) {
				s = wtd.ID;
				// Touches whose ID has no finger slot (index below 0) are ignored.
				pf = Globals.getFingerIDIndex( s );
				if ( pf < 0 ) {
					continue;
				}
				if ( wtd.Status == TouchStatus.Down || wtd.Status == TouchStatus.Move || wtd.Status == TouchStatus.Up ) {
					// Touch coordinates are normalised; the +0.5 recentres them, and they are
					// scaled to screen pixels. The stored point is then moved by 2 pixels.
					player.pointX[ pf ] = (int) ( (wtd.X+.5f)*Globals.actualScreenWidth/Globals.screenScaleX );
					player.pointY[ pf ] = (int) ((wtd.Y+.5f)*Globals.actualScreenHeight/Globals.screenScaleY);
					player.pointX[ pf ] += 2;
					player.pointY[ pf ] += 2;
					LivePlay lp2 = playInfo.dataToSave.livePlay;
					getCellSize( lp2, ref w, ref h, ref dw, ref dh, borderSize );
					// Cell column and row: subtract half the border and the grid origin, then
					// divide by cell size. For example, pointX 354, xPos 100 and w 100 give
					// (354-4-100)/100 = 2. A point left of or above the grid is negative; its cast
					// to uint wraps to a huge value, which fails the cx<8 / cy<4 test.
					uint cx = (uint) (player.pointX[ pf ] - (int) (borderSize / 2) - (int)paletteDisplayInfo.xPos ) / w;
					uint cy = (uint) (player.pointY[ pf ] - (int) (borderSize / 2) - (int)paletteDisplayInfo.yPos ) / h;
					// Row-major index over 8 columns; cx 2 and cy 1 give cell 10. The index is
					// computed even off the grid, and touchOnCellFlag says whether it is valid.
					int cell = (int) cy*8 + (int) cx;
					bool touchOnCellFlag = false;
					if ( cx < 8 && cy < 4 && cx >= 0 && cy >= 0 ) {
						touchOnCellFlag = true;
					}

					
					//check to see if we are paletteview; if yes then if we hit a cell; jump to matrixview
					editMode = 0;
					// Captured before updatePaletteCell runs, because a release resets editCellNum
					// to -1. The editMode 2 branch needs the cell the finger held.
					int editCell = PaletteDisplay.editCellNum[ pf ];
					// Top of the edited cell's row. editCellNum 10 with h 100 gives 10/8*100 =
					// 100. A value of -1 gives 0, because integer division truncates toward zero.
					int yO = PaletteDisplay.editCellNum[ pf]/8*(int)h;
					updatePaletteCell( playInfo, pf, s, wtd, cell, yO, h, touchOnCellFlag, cx, cy, ref editMode, false );

					// The menu opens on the half of the screen away from the finger. With
					// screenWidth 960, a cell in columns 0–3 puts it at 720-50 = 670, and any
					// other cell puts it at 240-50 = 190.
					if ( editMode == 1 ){ //finger down, create context menu if more than a small delay
						if (Globals.contextMenu != null) {
							Globals.contextMenu.close( ref playInfo.UIScene );
							Globals.contextMenu = null;
						}
						int menuX = 0;
						if (cx<4) {
							menuX = Globals.screenWidth / 4 * 3;
							menuX -= 50;
						} else {
							menuX = Globals.screenWidth / 4;
							menuX -= 50;
						}
						// The menu stores the cell and finger ID, which later checks compare
						// against contextMenu.cell and contextMenu.fingerID.
						Globals.contextMenu = new ContextMenu( ref playInfo.UIScene, "Menu", "CONTEXT1", new UIColor( 1, 0, 0, 1 ), 0, 0, 140, Globals.actualScreenHeight, menuX, 0, 100, Globals.actualScreenHeight, cell, s );
					} else if ( editMode == 2 ){ //finger up, touched a menu
						if (Globals.contextMenu != null) { 
							// Closes the menu only when it belongs to the cell this finger held
							// before the update.
							if (editCell== Globals.contextMenu.cell) {
								Globals.contextMenu.close(ref playInfo.UIScene); //CLOSE CONTEXT MENU
								Globals.contextMenu = null;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Per-finger touch state machine with two modes, volume editing
		/// (PaletteDisplay.editVolumesFlag) and normal. contextMenuMode is written 1 to ask the
		/// caller to open a menu and 2 to ask it to close one; otherwise it is left as is.
		/// fromMatrixScreenFlag chooses what releasing an armed cell does: start the screen swap,
		/// or toggle solo.
		/// </summary>
		public static void updatePaletteCell( PlaybackInfo playInfo, int fingerIndex, int fingerID, Sce.PlayStation.Core.Input.TouchData touchData, int cell, int yO, uint cellHeight, bool touchOnCellFlag, uint xc, uint yc, ref int contextMenuMode, bool fromMatrixScreenFlag ) {
			// yO = screen offset for palette cells which could be different size than matrix cells
			if ( fingerIndex < 0 ) {
				jConsole.WriteLine( "invalid finger index" );
				return;
			}
			if ( Globals.transitionFlag ) {
				return;
			}

			if ( PaletteDisplay.editVolumesFlag ) {
				// In volume mode, a Down on a cell disarms every finger and makes this finger the
				// owner of the cell. A Down off the grid drops whatever cell the finger held.
				if ( touchData.Status == TouchStatus.Down ) {
					if ( touchOnCellFlag ) {

						for ( int b = 0; b < playInfo.readyToEditMatrix.Length; b++ ) {
							playInfo.readyToEditMatrix[ b ] = false;
						}

						cell_initPaletteTouchDown( playInfo, fingerIndex, cell );

					} else {
						cell_clearPaletteTouchDown( playInfo, fingerIndex );					
					}
				}
				if ( touchData.Status == TouchStatus.Move ) {

					// Volume follows the finger's height within the row. With cellHeight 100, yO
					// 100 and pointY 130, py is 30 and volume is 0.7. A finger above the row gives
					// a value over 1, and below it a negative value; the snap tests fold these
					// into 1 and 0 as well.
					if ( playInfo.editMatrixNumber[ fingerIndex ] != -1 ) {
						int py = playInfo.player.pointY[ fingerIndex ]; 
						py = py - yO;
						float volume = 1.0f - ((py/(float)cellHeight)*1.0f);
						if ( volume < 0.05 ) {
							volume = 0;
						} else if ( volume > 0.95 ) {
							volume = 1;
						}
						LivePlay lp = playInfo.dataToSave.livePlay;
						MatrixInfo md = lp.livePlayCellList[ playInfo.editMatrixNumber[ fingerIndex ] ];
						// The volume is written to the cell in editCellNum, and the tutorial end
						// point is only moved when the stored value actually changed.
						if ( PaletteDisplay.editCellNum[ fingerIndex ] >= 0 ) {
							float oldVolume = getMatrixVolume( playInfo, PaletteDisplay.editCellNum[ fingerIndex ] );
							setMatrixVolume( playInfo, PaletteDisplay.editCellNum[fingerIndex], volume );
							float newVolume = getMatrixVolume( playInfo, PaletteDisplay.editCellNum[ fingerIndex ] );
							tutorial.modifyValue( newVolume, 1 );
							if ( newVolume != oldVolume ) {
								tutorial.setEndXY( playInfo.player.pointX[fingerIndex], playInfo.player.pointY[fingerIndex] );
							}
						} else {
							jConsole.WriteLine( "caught problem..." );
						}

						// Dragging a volume closes a context menu that this same finger opened.
						if ( Globals.contextMenu != null )
							if (Globals.contextMenu.fingerID == fingerID) {
								Globals.contextMenu.close(ref playInfo.UIScene); //CLOSE CONTEXT MENU
								Globals.contextMenu = null;
							}
					}
				} else if ( touchData.Status == TouchStatus.Up ) {

					// On release, the final volume of the edited cell is recorded as a release
					// entry for the tutorial.
					if ( PaletteDisplay.editCellNum[ fingerIndex ] != -1 ) {
						float val = getMatrixVolume( playInfo, PaletteDisplay.editCellNum[ fingerIndex ] );
						tutorial.setWidget( tutorial.widget.matrixVolume );
						tutorial.addValue( val );
						tutorial.finishEntry( tutorial.action.release );
					}

					// The overload that takes touchDownCount is used only when the finger still
					// held a cell, the case that cell_initPaletteTouchDown counted.
					if ( PaletteDisplay.editCellNum[ fingerIndex ] != -1 ) {
						contextMenuMode = 2;
						Globals.clearFingerID( "j0", fingerID, ref PaletteDisplay.touchDownCount );
					} else {
						Globals.clearFingerID( "j1", fingerID );
					}
					PaletteDisplay.editCellNum[ fingerIndex ] = -1;

					jConsole.WriteLine( "finger up" );

					// Volume mode ends only after a drag has requested it (toggleVolume) and
					// touchDownCount has reached 0.
					bool result=cell_toggleVolumeEditMode();
					if (result==true) {
						return;
					}
				}
			} else {
				if ( touchData.Status == TouchStatus.Down ) {
					// While a menu is open, a new Down is released from cell tracking and left to
					// the menu.
					if ( Globals.contextMenu != null ) {
						Globals.clearFingerID( "j1", fingerID );
					} else {
						if ( touchOnCellFlag ) {

							for ( int b = 0; b < playInfo.readyToEditMatrix.Length; b++ ) {
								playInfo.readyToEditMatrix[ b ] = false;
							}
							if ( Globals.contextMenu != null ) {
								Globals.contextMenu.close( ref playInfo.UIScene );
								Globals.contextMenu = null;
							}

							
							// Start Y and start time feed both the hold timer and the
							// drag-distance test.
							cell_setInitialTouchInfo(playInfo,fingerIndex);

							cell_initPaletteTouchDown( playInfo, fingerIndex, cell );

							// Starts a tutorial entry at the touch point, holding the touched cell
							// number.
							tutorial.createEntry( playInfo.player.pointX[fingerIndex], playInfo.player.pointY[fingerIndex], "<not set>", tutorial.action.doNothing );
							tutorial.addValue( cell );
						} else {
							cell_clearPaletteTouchDown( playInfo, fingerIndex );						
						}
					}
				}
				if ( touchData.Status == TouchStatus.Move ) {

					// Sliding to another cell or off the grid cancels the tap. The timer restarts,
					// the cell is dropped and the finger is disarmed, and a menu for that cell is
					// closed.
					if ( cell != playInfo.editMatrixNumber[ fingerIndex ] || touchOnCellFlag == false ) {
						if ( Globals.contextMenu != null ){
							if ( PaletteDisplay.editCellNum[ fingerIndex ] == Globals.contextMenu.cell ) {
								Globals.contextMenu.close( ref playInfo.UIScene ); //CLOSE CONTEXT MENU
								Globals.contextMenu = null;
							}
						}
						playInfo.editMatrixTimer[ fingerIndex ] = playInfo.stopwatch.ElapsedMilliseconds;
						cell_clearPaletteTouchDown( playInfo, fingerIndex );
						playInfo.readyToEditMatrix[ fingerIndex ] = false;
						return;
					}

					// The drag test runs before the hold test, so a vertical drag switches to
					// volume editing instead of opening a menu.
					bool result=cell_checkForVolumeEditMode(playInfo,fingerIndex,cellHeight);
					if (result==true) {
						tutorial.setWidget( tutorial.widget.matrixVolume );
						for ( int b = 0; b < playInfo.readyToEditMatrix.Length; b++ ) {
							playInfo.readyToEditMatrix[ b ] = false;
						}
						contextMenuMode = 2;
						return;
					}

					// A hold of 300 to under 1000 ms arms the cell once, and readyToEditMatrix
					// stops the menu request from repeating. For example, holdMs 450 arms the cell
					// and returns contextMenuMode 1, while holdMs 1200 does nothing.
					long holdMs = playInfo.stopwatch.ElapsedMilliseconds - playInfo.editMatrixTimer[ fingerIndex ];
					if ( holdMs >= 300 &&  holdMs < 1000 ) {
						if ( Globals.contextMenu==null ) {
							if ( touchOnCellFlag == true ) {
								if ( playInfo.readyToEditMatrix[ fingerIndex ] == false ) {
									playInfo.readyToEditMatrix[ fingerIndex ] = true;
									contextMenuMode = 1;
								}
							} else {
								if ( playInfo.readyToEditMatrix[ fingerIndex ] == false ) {
									contextMenuMode = 2;
									Globals.clearFingerID( "j6", fingerID, ref PaletteDisplay.touchDownCount );
								}
							}
						}
					}
				} else if ( touchData.Status == TouchStatus.Up ) {

					// If the open menu reports a touch, this release belongs to the menu: the
					// finger is cleared without toggling the cell.
					if ( PaletteDisplay.editCellNum[ fingerIndex ] != -1 ) {
						if ( Globals.contextMenu != null ) {
							bool tf = Globals.contextMenu.getTouchFlag();
							if ( tf ) {
								cell_clearPaletteTouchDown( playInfo, fingerIndex );
								playInfo.readyToEditMatrix[ fingerIndex ] = false;
								Globals.clearFingerID( "j3", fingerID, ref PaletteDisplay.touchDownCount );
								contextMenuMode = 2;
								return;
							}
						}
						Globals.clearFingerID( "j3", fingerID, ref PaletteDisplay.touchDownCount );
					} else {
						Globals.clearFingerID( "j4", fingerID );
					}

					if ( touchOnCellFlag == true ) {
						long holdMs = playInfo.stopwatch.ElapsedMilliseconds - playInfo.editMatrixTimer[ fingerIndex ];
						// An armed release either zooms into the cell or, when coming from the
						// matrix screen, flips soloSwitch and logs its new state as 1 or 0.
						if ( playInfo.readyToEditMatrix[ fingerIndex ] == true ) {

							playInfo.readyToEditMatrix[ fingerIndex ] = false;
							if ( fromMatrixScreenFlag == false ) {

								tutorial.setWidget( tutorial.widget.exitPalettePlayer );
								tutorial.finishEntry( "" );

								cell_initiateScreenSwap( playInfo, fingerIndex, cell );
								contextMenuMode = 2;

							} else {

								playInfo.soloSwitch = !playInfo.soloSwitch;

								tutorial.setWidget( tutorial.widget.soloSelect );
								if (playInfo.soloSwitch) {
									tutorial.addValue( 1.0f );
								} else {
									tutorial.addValue( 0.0f );
								}
								tutorial.finishEntry( "" );
							}

						} else {

							//only want on/off events when no menu is around, else they will be for or affect the menu
							if ( Globals.contextMenu==null ) {
								cell_setMatrixPlayMode( playInfo, fingerIndex, cell );

								tutorial.setWidget( tutorial.widget.toggleCellOnOff );
								tutorial.finishEntry( "", 0.0f );
							} else {
								if ( PaletteDisplay.editCellNum[ fingerIndex ] >= 0 ) {
									PaletteDisplay.editCellNum[ fingerIndex ] = -1; 
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops the finger's cell after starting the swap, so the cell is no longer drawn with the
		/// white highlight.
		/// </summary>
		public static void cell_initiateScreenSwap( PlaybackInfo playInfo, int fingerIndex, int cell ) {
			initScreenSwap(playInfo,cell);
			PaletteDisplay.editCellNum[fingerIndex] = -1;
		}

		/// <summary>
		/// Returns true only on the call that leaves volume mode, which makes the caller stop
		/// further processing of that release.
		/// </summary>
		public static bool cell_toggleVolumeEditMode() {
			if ( PaletteDisplay.toggleVolume && PaletteDisplay.touchDownCount == 0 ) {
				PaletteDisplay.toggleVolume = false;
				PaletteDisplay.editVolumesFlag = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Records the finger's starting Y and start time; cell_checkForVolumeEditMode and the hold
		/// window measure from these.
		/// </summary>
		public static void cell_setInitialTouchInfo( PlaybackInfo playInfo, int fingerIndex ) {
			playInfo.initialYPos[ fingerIndex ] = playInfo.player.pointY[fingerIndex];
			playInfo.editMatrixTimer[ fingerIndex ] = playInfo.stopwatch.ElapsedMilliseconds;
		}

		/// <summary>
		/// The cell goes into both per-finger arrays. editMatrixNumber drives the hold/drag logic
		/// and the armed border, and editCellNum drives the white highlight and the volume target.
		/// touchDownCount counts fingers that hold a cell.
		/// </summary>
		public static void cell_initPaletteTouchDown( PlaybackInfo playInfo, int fingerIndex, int cell ) {
			playInfo.editMatrixNumber[ fingerIndex ] = cell;
			PaletteDisplay.editCellNum[ fingerIndex ] = cell;
			PaletteDisplay.touchDownCount ++;

		}

		/// <summary>
		/// touchDownCount is left unchanged here.
		/// </summary>
		public static void cell_clearPaletteTouchDown( PlaybackInfo playInfo, int fingerIndex ) {
			playInfo.editMatrixNumber[ fingerIndex ] = -1;
			PaletteDisplay.editCellNum[ fingerIndex ] = -1;		
		}

		/// <summary>
		/// Requires at least 100 ms since touch-down and a vertical drag over a sixth of the cell
		/// height; cellHeight 100 gives an integer threshold of 16, so 17 pixels qualifies. Empty
		/// matrices (ActiveCount 0) never enter volume mode. editMatrixNumber must be a valid cell,
		/// which the caller's move check ensures.
		/// </summary>
		public static bool cell_checkForVolumeEditMode( PlaybackInfo playInfo, int fingerIndex, uint cellHeight ) {
			long holdMs = playInfo.stopwatch.ElapsedMilliseconds - playInfo.editMatrixTimer[ fingerIndex ];
			int dragDistance = System.Math.Abs( playInfo.initialYPos[ fingerIndex ] - playInfo.player.pointY[ fingerIndex ] );

			if ( holdMs >= 100 ) {
				if ( dragDistance > cellHeight/6 ) {

						LivePlay lp = playInfo.dataToSave.livePlay;
						MatrixInfo mi = lp.livePlayCellList[ playInfo.editMatrixNumber[ fingerIndex ] ];
						if ( mi.ActiveCount > 0 ) {
							jConsole.WriteLine( "edit volume" );
							PaletteDisplay.toggleVolume = true;
							PaletteDisplay.editVolumesFlag = true;
							return true;
						}
				}
			}
			return false;
		}

		/// <summary>
		/// Clearing editCellNum before toggling means a second call for the same finger does not
		/// toggle again.
		/// </summary>
		public static bool cell_setMatrixPlayMode( PlaybackInfo playInfo, int fingerIndex, int cell ) {
			if ( PaletteDisplay.editCellNum[ fingerIndex ] >= 0 ) {
				PaletteDisplay.editCellNum[ fingerIndex ] = -1;
				toggleMatrixOnOff( playInfo, cell );
				return true;
			}
			return false;
		}

		/// <summary>
		/// Splits the palette area evenly by the live-play grid; dw and dh are the drawn size
		/// inside the border. A width of 800 over 8 columns gives w 100 and dw 92. lp.width and
		/// lp.height must be nonzero.
		/// </summary>
		public static void getCellSize( LivePlay lp, ref uint w, ref uint h, ref uint dw, ref uint dh, uint borderSize ) {
			w = paletteDisplayInfo.width;
			h = paletteDisplayInfo.height;

			w = w / lp.width;
			h = h / lp.height;

			dw = w - borderSize;
			dh = h - borderSize;
		}

		/// <summary>
		/// Grid origin shifted by the zoom's offset from the screen centre, plus half the border.
		/// With the zoom at the centre, as initScreenSwap sets it, xOffset is xPos + 4.
		/// </summary>
		public static void getPaletteScreenOffset( ref int xOffset, ref int yOffset ) {
			int borderSize = 8;
			xOffset = (int)paletteDisplayInfo.xPos;
			xOffset -= paletteDisplayInfo.zoomCurrentPosX;
			xOffset += Globals.screenWidth / 2;

			yOffset = (int)paletteDisplayInfo.yPos;
			yOffset -= paletteDisplayInfo.zoomCurrentPosY;
			yOffset += Globals.screenHeight / 2;

			xOffset += borderSize / 2;
			yOffset += borderSize / 2;
		}

		/// <summary>
		/// Queues the sprites of one cell on four sheets. Sheet 0 takes the frame, 1 the fill, 2
		/// the overlays, progress bar and icon, and 3 the mask. fade scales colours and alphas.
		/// </summary>
		public static void displayPaletteCell( bool fromPaletteView, PlaybackInfo playInfo, int cellIndex, 
				int xO, int yO, uint cellWidth, uint cellHeight, uint cellDrawWidth, uint cellDrawHeight, uint borderSize, float fade ) {
			LivePlay lp = playInfo.dataToSave.livePlay;
			float red = 0, green = 0, blue = 0;

			float red2 = 0;
			float green2 = 0;
			float blue2 = 0;
			int bSize = 0;
			bool activeFlag = false;


			MatrixInfo mi = lp.livePlayCellList[cellIndex];
			// matrixLevel is the dark share from the top. A volume of 0.7 gives 0.3, which over 88
			// pixels leaves a 26-pixel overlay.
			float matrixLevel = 1.0f - getMatrixVolume( playInfo, cellIndex );
			if ( mi.ActiveCount != 0 ) {
				Globals.totalActiveMatrix ++;
			}


			uint cursorPosition2 = playInfo.cursorPosition;
			// cursorOffset is the playhead's place within a 16-step page, scaled to the cell width.
			// For example, with cursorPosition 20 and cellDrawWidth 99, cursorOffset = 4*100/16 = 25.
			uint cursorOffset = cursorPosition2 % 16; //(actual page size)
			cursorOffset = cursorOffset * ( cellDrawWidth + 1 ) / 16; 
			// Pulses on each beat of four steps and is raised to the fourth power. pos%4 of 0
			// gives 1, and 1 gives 0.75^4, about 0.32.
			float cursorBrightness = (float)( 1 - (cursorPosition2 % 4) / 4.0f );
			cursorBrightness *= cursorBrightness;
			cursorBrightness *= cursorBrightness;
			if (cursorBrightness>1) {
				cursorBrightness = 1;
			}

			//determine if this cell is ready to be edited which effects drawing
			bool editReady = false;
			// A cell is drawn as armed if any finger has armed it; readyToEditMatrix and
			// editMatrixNumber need MAX_FINGER_ID entries.
			for ( int i = 0; i < Globals.MAX_FINGER_ID; i++ ) {
				if ( playInfo.readyToEditMatrix[ i ] == true && cellIndex == playInfo.editMatrixNumber[ i ] ) {
					editReady = true;
					break;				
				}
			}
			bool pendingFlag = false;
			mi = lp.livePlayCellList[cellIndex];
			// Progress bar by state. A pending start (not playing, not stopping) is yellow with a
			// pulsing blue and shrinks as the cursor advances. A pending stop is red and grows.
			// Playing is green and grows. A stopped cell with stopFlag set gets no bar.
			if ( mi.playStatus == false && mi.stopFlag == false ) {
				red2 = 1;
				blue2 = cursorBrightness;
				green2 = 1;
				bSize = (int) ( cellDrawWidth - cursorOffset );
				activeFlag = true;
				pendingFlag = true;
			} else if ( mi.playStatus == true && mi.stopFlag == true ) {
				red2 = 1;
				blue2 = cursorBrightness * 0.25f;
				green2 = cursorBrightness * 0.25f;
				bSize = (int) cursorOffset;
				activeFlag = true;
				pendingFlag = true;
			} else if ( mi.playStatus == true && mi.stopFlag==false ) {
				red2 = cursorBrightness * 0.25f;
				blue2 = cursorBrightness * 0.25f;
				green2 = 1;
				bSize = (int) cursorOffset;
				activeFlag = true;
			}
			if ( activeFlag == true ) {
				red2 *= fade;
				green2 *= fade;
				blue2 *= fade;

				// The bar shows for every active cell in palette view, but elsewhere only for
				// pending cells. A black backing strip is drawn first, then the coloured bar bSize
				// wide.
				if ( fromPaletteView == true || pendingFlag == true ) {
					playInfo.spriteSheets[ 2 ].addSprite( "whiteblock", xO-2 + (int)(borderSize/4), yO + (int)cellDrawHeight - (int)borderSize/2 - 2, cellDrawWidth, borderSize, new UIColor( 0, 0, 0, 1 * fade ), 0 );
					playInfo.spriteSheets[ 2 ].addSprite( "whiteblock", xO + (int)(borderSize/4), yO + (int)cellDrawHeight - (int)borderSize/2, (uint)bSize, borderSize/2, new UIColor( red2, green2, blue2, 1 * fade ), 0 );
				}
			}

			UIColor borderColor = new UIColor( 0, 0.5f, 1, 1 );
			if ( editReady == true ) {
				borderColor.R = 1;
				borderColor.G = 0;
				borderColor.B = 0;
			}

			// Empty matrices are grey; others take the tile colour of their rack and instrument.
			if ( mi.ActiveCount == 0 ) {
				red = 0.4f;
				green = 0.4f;
				blue = 0.4f;
			} else {
				JPGraphics.getTileColor( playInfo, mi.rack, mi.instrument, ref red, ref green, ref blue );
			}
			activeFlag = false;
			// A cell held by any finger is drawn white and is not dimmed by fade.
			for ( int j = 0; j < Globals.MAX_FINGER_ID; j++ ) {
				if ( cellIndex == PaletteDisplay.editCellNum[ j ] ) {
					activeFlag = true;
					red = 1;
					green = 1;
					blue = 1;
				}
			}

			if ( activeFlag == false ) {
				red *= fade;
				green *= fade;
				blue *= fade;
			}

			UIColor pc;
			// Frame colour comes per row of 8, so cell 10 uses palette.cell[1].
			pc = palette.cell[ cellIndex/8 ];
			pc.A = fade;


			if ( activeFlag ) {
				pc = new UIColor( 1, 1, 1, fade );
			}
			// The armed colour overrides everything at full opacity. Outside palette view, solo
			// mode greys the frame to fadeScaler.
			if ( editReady ) {
				pc = borderColor;
				pc.A = 1;
			} else if (fromPaletteView==false) { 
				if (playInfo.soloSwitch) {
					pc.R = Globals.fadeScaler;
					pc.G = Globals.fadeScaler;
					pc.B = Globals.fadeScaler;
				}
			}
			playInfo.spriteSheets[ 0 ].addSprite( "palletecell_empty", xO, yO, cellDrawWidth, cellDrawHeight, pc, 0 );
			if ( mi.ActiveCount != 0 ) {
				playInfo.spriteSheets[ 1 ].addSprite( "matrixcell_fill", xO, yO, cellDrawWidth, cellDrawHeight, new UIColor( red, green, blue, fade ), 0 );
			} else {
				playInfo.spriteSheets[ 1 ].addSprite( "matrixcell_fill", xO, yO, cellDrawWidth, cellDrawHeight, new UIColor( 1, 1, 1, 0.2f*fade ), 0 );
			}


			// The dark overlay on an active cell covers the top 1-volume share of the inner
			// height. An empty cell gets a half-transparent overlay of full height instead.
			float ch = (float)cellDrawHeight - 4;
			if ( mi.ActiveCount > 0 ) {
				ch = ch * matrixLevel;
			}
			if ( mi.ActiveCount > 0 ) {
				playInfo.spriteSheets[ 2 ].addSprite( "whiteblock", xO+2, yO+2, (uint)(cellDrawWidth-4), (uint)ch, new UIColor( 0, 0, 0, 0.85f*fade ), 0 );
			} else {
				playInfo.spriteSheets[ 2 ].addSprite( "whiteblock", xO, yO, cellDrawWidth, (uint)ch, new UIColor( 0, 0, 0, 0.5f*fade ), 0 );
			}

			//set the smask; stencil for the instrument sprite
			pc = new UIColor( 0, 0, 0, 1 );
			if (mi.ActiveCount>0) {
				playInfo.spriteSheets[ 3 ].addSpriteResize( "SMASK" , xO, yO, cellDrawWidth, (uint)(cellDrawHeight-4), 0, 1, 0, 0.7f, pc, 0);
			}


			float s = cellDrawWidth;
			float x = 0;
			float y = (float)( cellDrawHeight*0.5f );
			float yy = (float)( cellDrawHeight*0.25f );


			// Instrument icon spans the full width and the middle half of the height, from a
			// quarter down.
			if ( mi.icon > 0 ) {
				playInfo.spriteSheets[ 2 ].addSprite( mi.icon, (int) (x+xO), (int) (yy+yO), (uint) s, (uint) y, new UIColor( 1,1,1,1*fade ), 0 );
			}
			// The play/stop requests from toggleMatrixOnOff are consumed here, so each one shows a
			// fading icon once.
			if ( mi.triggerPlay == true ) {
				mi.triggerPlay = false;
				buttonFade.addSprite( 4, "icon_play", (int) ( cellDrawWidth/4 + xO ), (int) ( cellDrawHeight - s ) + yO, (uint) s/2, (uint) s/2, palette.white, 1000, 0 );
			}
			if ( mi.triggerStop == true ) {
				mi.triggerStop = false;
				buttonFade.addSprite( 4, "icon_stop", (int) ( cellDrawWidth/4 + xO ), (int) ( cellDrawHeight - s ) + yO, (uint) s/2, (uint) s/2, palette.white, 1000, 0 );
			}

		}

		/// <summary>
		/// Draws the whole palette view: every cell through displayPaletteCell, then the frames and
		/// labels, the menu and stop/play buttons, the tempo slider and the BPM number.
		/// </summary>
		public static void paletteDraw( PlaybackInfo playInfo, float globalFade ) {
			matrixPlayer player = playInfo.player;

			uint w;
			uint h;
			uint dw;
			uint dh;
			int xO = 0;
			int yO = 0;
			uint borderSize = 8;  

			w = 0;
			h = 0;
			dw = 0;
			dh = 0;
			LivePlay lp = playInfo.dataToSave.livePlay;
			globalFade *= Globals.fade;
			getCellSize( lp, ref w, ref h, ref dw, ref dh, borderSize );

			getPaletteScreenOffset( ref xO, ref yO );
			int i = 0;
			float cursorBrightness = 1.0f - (float)(playInfo.cursorPosition % 4) / 4.0f;
			cursorBrightness *= cursorBrightness;
			cursorBrightness *= cursorBrightness;
			if ( playInfo.cursorPosition % 16 == 0 ) {
				cursorBrightness += 0.8f;
			} else {
				cursorBrightness += 0.7f;
			}
			if (cursorBrightness>1) {
				cursorBrightness = 1;
			}

			MatrixInfo mi = lp.livePlayCellList[0];
			float matrixFade = Globals.matrixFade2 * Globals.fade;
			Globals.totalActiveMatrix = 0;
			i = 0;
			int cellScreenX, cellScreenY;
			for ( uint y = 0; y < lp.height; y++ ) {
				for ( uint x = 0; x < lp.width; x++ ) {
					// When the list has fewer entries than width*height, the remaining grid
					// positions are skipped.
					if ( i >= lp.livePlayCellList.Count ) {
						break;
					}
					mi = lp.livePlayCellList[ i ];
					if ( mi.ActiveCount != 0 ) {
						Globals.totalActiveMatrix ++;
					}
					// Cell position is origin plus column or row times cell size; xO 104, x 3 and
					// w 100 give 404.
					cellScreenX = xO + (int)(x * w);
					cellScreenY = yO + (int)(y * h);
					displayPaletteCell( true, playInfo, i, cellScreenX, cellScreenY, w, h, dw, dh, borderSize, matrixFade );
					i++;
				}
			}


			UIColor uiWhite = new UIColor( 1, 1, 1, 1);

			// The frames span eight columns plus a 102-pixel strip left of the grid that holds the
			// labels: one frame over rows 0–1, then one each over rows 2 and 3.
			playInfo.spriteSheets[ 0 ].addSprite( "PVFrame", xO-102, 0, w*8+102, h*2, uiWhite, 0 );
			playInfo.spriteSheets[ 1 ].addSprite( "VLabel", xO-102+12, (int)h-8, 80, 24, palette.white, 0 );

			playInfo.spriteSheets[ 0 ].addSprite( "PDBFrame", xO-102, (int)(h*2)-1, w*8+102, h, uiWhite, 0 );
			playInfo.spriteSheets[ 1 ].addSprite( "DLabel", xO-102+12, (int)(h*2)+12, 80, 24, palette.white, 0 );

			playInfo.spriteSheets[ 0 ].addSprite( "PDBFrame", xO-102, (int)(h*3)-2, w*8+102, h, uiWhite, 0 );
			playInfo.spriteSheets[ 1 ].addSprite( "BLabel", xO-102+12, (int)(h*3)+12, 80, 24, palette.white, 0 );





			UIColor buttonColor = palette.text;

			jButton button = paletteDisplayInfo.paletteButtonList[ 1 ]; 
			buttonColor = button.GetButtonState( Globals.playInfo.player.paletteScreenButton[ 1 ].imageButton );
			buttonColor = palette.white;
			// The mask bit is a one-shot request; it is cleared before queuing so the fade sprite
			// is added only once.
			if ( ( buttonFade.mask & buttonFade.mask_menuButton ) != 0 ) {
				buttonFade.mask &= ~buttonFade.mask_menuButton;
				buttonFade.addSprite( 1, "MENU", (int) button.sX, (int) button.sY, (uint) button.sW, (uint) button.sH, buttonColor, 1000, 4 );
			}
			playInfo.spriteSheets[ 1 ].addSprite( "MENU", (int) button.sX, (int) button.sY, (uint) button.sW, (uint) button.sH, buttonColor, 0 );
			//curved glass
			playInfo.spriteSheets[ 3 ].addSprite( "RecGlass", (int) button.sX + 35 , (int) button.sY, (uint) button.sW, (uint) button.sH+8, palette.gcolr, 0 );

			UIColor stopColor = new UIColor( 1, 1, 1, 1 );
			// Consumes the resume request from toggleMatrixOnOff, putting the button back into its
			// STOP state.
			if ( Globals.resumeTriggered ) {
				Globals.resumeTriggered = false;
				Globals.stopStatus = false;
			}

			if ( !Globals.stopStatus ) {
				if ( playInfo.dataToSave.livePlay.matrixPlayingList.Count > 0 ) {
					stopColor = new UIColor( 1, 0, 0, 1 );
				}
			} else {
				stopColor = new UIColor( 0, 1, 0, 1 );
			}




			button = paletteDisplayInfo.paletteButtonList[ 0 ]; 
			buttonColor = button.GetButtonState( Globals.playInfo.player.paletteScreenButton[ 0 ].imageButton );
			buttonColor = palette.white;

			if ( ( buttonFade.mask & buttonFade.mask_stopButton ) != 0 ) {
				buttonFade.mask &= ~buttonFade.mask_stopButton;
				buttonFade.addSprite( 1, "STOP", (int) button.sX, (int) button.sY, (uint) button.sW, (uint) button.sH, buttonColor, 1000, 4 );
			}
			if ( ( buttonFade.mask & buttonFade.mask_playButton ) != 0 ) {
				buttonFade.mask &= ~buttonFade.mask_playButton;
				buttonFade.addSprite( 1, "PLAY", (int) button.sX, (int) button.sY, (uint) button.sW, (uint) button.sH, buttonColor, 1000, 4 );
			}

			// Shows STOP while playback is not stopped and PLAY once it is.
			if ( !Globals.stopStatus ) {
				playInfo.spriteSheets[ 1 ].addSprite( "STOP", (int) button.sX, (int) button.sY, (uint) button.sW, (uint) button.sH, buttonColor, 0 );
			} else {
				playInfo.spriteSheets[ 1 ].addSprite( "PLAY", (int) button.sX, (int) button.sY, (uint) button.sW, (uint) button.sH, buttonColor, 0 );
			}
			//curved glass
			playInfo.spriteSheets[ 3 ].addSprite( "CircleGlass", (int) button.sX + 24, (int) button.sY + 30, 70, 70, palette.gcolr, 0 );


			paletteDisplayInfo.sliderList[0].draw( playInfo, "TEMPO_TextEng");
			string bpmText = Globals.playInfo.dataToSave.livePlay.BPM.ToString();
			int bpmTextWidth = MusicMatrix.JPGraphics.JPFont_Numbers.GetTextWidth(bpmText);
			// Centres the BPM text at about 29% of the slider width. Slider x 600 and w 350 give
			// 600 + 100 - width/2, drawn at a fixed y of 317.
			int bpmTextX = (int)paletteDisplayInfo.sliderList[0].x + (int)(paletteDisplayInfo.sliderList[0].w/3.5) - bpmTextWidth/2;
			playInfo.textBank1.printfNumberString(bpmText,bpmTextX,317,palette.black);
		}
	}
}
