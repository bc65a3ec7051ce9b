/*
 * Holds the shared state of a touch-driven music matrix and runs the program around it. Nested
 * InstrumentInfo objects keep one SoundPlayer per triggered note: they steal a quieter note when
 * the global voice limit is reached, fade notes out on key-off, and dispose stopped players a
 * little later. Main builds the graphics context, starts a background audio thread and publishes
 * one PlaybackInfo as Globals.playInfo, then calls Render in an endless loop. Both threads take
 * Globals.lock_i for their work. The audio thread stays idle until the first Render sets
 * Globals.initialised. Globals.playingCount and Globals.activeCount are shared by every
 * instrument.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.Core.Imaging;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{
	/// <summary>
	/// One instance is built in Main and reached by both threads through Globals.playInfo; it owns
	/// the instrument voice lists, the clocks, the scenes and the sprite and text banks.
	/// </summary>
	public class PlaybackInfo
	{
		/// <summary>
		/// One triggered note and its player; status goes 1 (playing) to 2 (stopped, awaiting
		/// disposal) in checkSampleStatus.
		/// </summary>
		public class SampleInfo
		{
			public int				status;
			public SoundPlayer 		soundPlayer;
			public float	 		volume;
			public float			pan;
			public float			cent;
			/// <summary>
			/// Stopwatch time at which the note was first seen stopped; disposal waits until more
			/// than 33 ms after this.
			/// </summary>
			public long				waitToDisposeMS;			//For garbage collection deferal
			/// <summary>
			/// An ID of "original" makes checkSampleStatus follow mi.volume live instead of the
			/// stored volume.
			/// </summary>
			public string			ID;
			public bool				keyOffFlag;
			/// <summary>
			/// Compared with playInfo.stopwatch milliseconds, so it must be taken from that same
			/// clock.
			/// </summary>
			public float			keyOffTime;
			public MatrixInfo 		mi;
			public Sound			sample;
			public SampleInfo()
			{
				status = 0;
				volume = 0;
				cent = 0;
				pan = 0;
			}
		}
		
		
		/// <summary>
		/// The voices of one instrument; rack is compared with Globals.insBreakBeatIndex so
		/// breakbeat voices are never stolen.
		/// </summary>
		public class InstrumentInfo
		{
			public List<SampleInfo> sampleInfoList;
			public long delayMS;
			public long currentDelayMS;
			public double lastUpdateMs;
			public float delayVolume;
			public float delayVolumeChange;
			public float volume;
			public int filterOffset;
			public int ySeqPos;
			public int rack;
			public int instrumentNum;
			public float speedOverride;
			public MatrixInfo mi;
			
			public InstrumentInfo()
			{
				volume = 0;
				sampleInfoList = new List<SampleInfo>();
				delayMS = 0;
				currentDelayMS = 0;
				delayVolume = 0.25f;
				delayVolumeChange = 0.05f;
				filterOffset = 0;	
				speedOverride = 0;
				ySeqPos = 0;
			}
			
			
			/// <summary>
			/// Equal-tempered pitch from cents relative to A440: 440 * 2^(cent/1200), so 1200 gives
			/// 880, -1200 gives 220 and 600 about 622.25; division is in float so fractional
			/// octaves work.
			/// </summary>
			public float centToHz(int cent)
			{
				double temp;
				temp = 440.0 * System.Math.Pow(2.0, cent / 1200f);
				return (float)temp;
			}
			
		
			/// <summary>
			/// Starts a new note: frees a slot if the playing limit is reached, checks the active
			/// cap, bumps both global counts, builds the SampleInfo, creates and starts its player
			/// and appends it for checkSampleStatus to manage.
			/// </summary>
			public void addSamplePlayer(ref PlaybackInfo playInfo, MatrixInfo mi, 
										float speedOverride, int cent, float volume, float pan, 
										Sound sample, string ID
										)
			{
				bool b;
				
				// At the limit a quieter voice anywhere in playInfo is stopped; if none is quieter
				// than the new note, the new note is dropped. The stolen voice's count is only
				// released when checkSampleStatus later sees it stopped.
				if(Globals.playingCount < Globals.maxSampleCount)
				{}
				else
				{
					b = removeSample(ref playInfo, volume);
					if(!b)
						return;
				}
				
				// activeCount counts players not yet disposed (playing or waiting), so this caps
				// live SoundPlayer objects independently of the playing limit.
				if(Globals.activeCount > 100)
					return;
				
				// Both counts are undone in checkSampleStatus: playingCount when the player is
				// first seen stopped, activeCount when it is disposed.
				Globals.activeCount++;
				Globals.playingCount++;
				
				SampleInfo sampleInfo = new SampleInfo();
				sampleInfo.keyOffFlag = false;
				sampleInfo.ID = ID;
				sampleInfo.volume = volume;
				sampleInfo.cent = cent;
				sampleInfo.status = 1;
				sampleInfo.mi = mi;
				
				float playbackRate;
				// Dividing by 440 leaves the pure ratio 2^(cent/1200): cent 0 plays at 1.0, 1200
				// at 2.0, -1200 at 0.5.
				playbackRate = centToHz(cent)/440f;
				
				// Any non-negative override, including 0, replaces the pitch-derived rate; callers
				// pass a negative value to keep pitch from cent.
				if(speedOverride >= 0)
					playbackRate = speedOverride;
				
				sampleInfo.sample = sample;
			
				sampleInfo.soundPlayer = sample.CreatePlayer();
				sampleInfo.soundPlayer.PlaybackRate = playbackRate;	
				
				
				// Starting volume only; checkSampleStatus recomputes it each pass with the key-off
				// gate and solo rule.
				sampleInfo.soundPlayer.Volume = volume * Globals.noiseGateVolume;
				sampleInfo.soundPlayer.Pan = pan;			
				
				sampleInfo.status = 1;
				
				
				sampleInfo.soundPlayer.Play();
				
				// Added after Play, already at status 1, so the next checkSampleStatus pass treats
				// it as a live note.
				sampleInfoList.Add(sampleInfo);
			}

			
			/// <summary>
			/// Searches every instrument in playInfo, not just this one, for the playing voice
			/// whose player volume is lowest and strictly below newVolume, and stops it. Example:
			/// new 0.5 against voices at 0.7, 0.3 and 0.4 stops the 0.3 one; against 0.5 and 0.6
			/// nothing qualifies and false is returned.
			/// </summary>
			public bool removeSample(ref PlaybackInfo playInfo, float newVolume)
			{	
				// Starting the running minimum at the new note's volume means only strictly
				// quieter voices can be chosen; on equal volumes the first one found is kept.
				float oldVolume = newVolume;
			
				int quietestInstrumentIndex;
				int quietestSampleIndex;
				
				quietestSampleIndex = -1;
				quietestInstrumentIndex = -1;			
				
				for(int insIndex = 0; insIndex < playInfo.instrumentInfoList.Count; insIndex++)
				{
					int info_rack = playInfo.instrumentInfoList[insIndex].rack;
					if(info_rack == Globals.insBreakBeatIndex)
					{
						continue;			//Don't count a breakbeat			
					}
					int sicount = playInfo.instrumentInfoList[insIndex].sampleInfoList.Count;
					for(int sInfoIndex = 0; sInfoIndex < sicount; sInfoIndex++)
					{
						if(	playInfo.instrumentInfoList[insIndex].sampleInfoList[sInfoIndex]
								.soundPlayer.Status ==  SoundStatus.Playing)
						{
							float playerVolume;
							playerVolume = playInfo.instrumentInfoList[insIndex].sampleInfoList[sInfoIndex]
									.soundPlayer.Volume;
							if(playerVolume < oldVolume)
							{
								quietestSampleIndex = sInfoIndex;
								quietestInstrumentIndex = insIndex;
								oldVolume = playerVolume;
							}
						}
					}
				}
				// quietestSampleIndex stays -1 when every playing voice is at least as loud as the new
				// one, or none is playing.
				if(quietestSampleIndex >= 0)
				{
					// Only stops the player; removal from its list and count updates happen in
					// that instrument's checkSampleStatus.
					playInfo.instrumentInfoList[quietestInstrumentIndex].sampleInfoList[quietestSampleIndex].soundPlayer.Stop();
				}
				else
				{
					return false;
				}
				return true;
			}
			
			
			
			/// <summary>
			/// Runs one pass of each note's life cycle: a stopped playing note becomes waiting, a
			/// waiting note is disposed after 33 ms, and a playing note gets its volume recomputed
			/// with key-off fade and solo. Returns how many notes remain in the list.
			/// </summary>
			public int checkSampleStatus(PlaybackInfo playInfo)
			{
				for(int index = 0; index < sampleInfoList.Count; index++)
				{
					//if stopped but status is still playing
					//then set status to wait to dispose
					if(sampleInfoList[index].soundPlayer.Status == SoundStatus.Stopped 
						&& sampleInfoList[index].status == 1)
					{
						// The continue keeps a note from being disposed in the same pass it was
						// first seen stopped.
						sampleInfoList[index].status = 2;
						sampleInfoList[index].waitToDisposeMS = playInfo.stopwatch.ElapsedMilliseconds;
						Globals.playingCount--;
						continue;
					}
					
					//If awaiting disposal
					if(sampleInfoList[index].soundPlayer.Status == SoundStatus.Stopped 
						&& sampleInfoList[index].status == 2)
					{
						long t;
						// Example: first seen stopped at 1000 ms, so the first pass at 1034 ms or
						// later disposes it.
						t = playInfo.stopwatch.ElapsedMilliseconds - sampleInfoList[index].waitToDisposeMS;
						//wait 33ms
						if(t > 33)
						{
							sampleInfoList[index].soundPlayer.Dispose();
							sampleInfoList.RemoveAt(index);
							Globals.activeCount--;
							// RemoveAt shifts later items down one place; stepping back keeps the
							// next item from being skipped.
							index--;
						}
						continue;
					}
					
					
					//If keyoffflag, start fading out over 200ms
					
					if(sampleInfoList[index].soundPlayer.Status == SoundStatus.Playing
						&& sampleInfoList[index].status == 1)
					{
					
						float gate;
						
						// Gate 1 means full volume. After key-off it is 1 - min((now - keyOffTime)
						// / 200, 1): 50 ms after key-off gives 0.75, 200 ms or more gives 0.
						gate = 1;
						
						if(sampleInfoList[index].keyOffFlag)
						{
							gate = playInfo.stopwatch.ElapsedMilliseconds - sampleInfoList[index].keyOffTime;
							gate = gate/200;
							if(gate > 1)
							{
								gate = 1;
							}
							
							gate = (1-gate);
						}

						
						// Following mi.volume lets volume changes on the matrix cell reach notes
						// that are already sounding.
						if(sampleInfoList[index].ID == "original")
						{
							// With solo on, only voices of the instrument whose mi.number equals
							// editMatrixIndex stay audible; the others keep playing at zero volume.
							if((!playInfo.soloSwitch) || mi.number == playInfo.editMatrixIndex)
							{
								sampleInfoList[index].soundPlayer.Volume 
									= sampleInfoList[index].mi.volume *Globals.noiseGateVolume * gate;
							}
							else
							{
									sampleInfoList[index].soundPlayer.Volume = 0;
							}
						}
						else
						{
							if((!playInfo.soloSwitch) || mi.number == playInfo.editMatrixIndex)
							{
								sampleInfoList[index].soundPlayer.Volume 
									= sampleInfoList[index].volume * Globals.noiseGateVolume * gate;
							}
							else
							{
									sampleInfoList[index].soundPlayer.Volume = 0;
							}
						}
						
						// Once faded to silence the player is stopped, and the next pass moves it
						// to the waiting state.
						if(gate == 0)
						{
							sampleInfoList[index].soundPlayer.Stop();
						}
						
						
					}
				}
				
				
				return sampleInfoList.Count;
			}

		}
		
		public int touchFingerID = -1;
		/// <summary>
		/// Replaced each frame in Render by Touch.GetData and may be cleared there to hide touches
		/// from the screens.
		/// </summary>
		public List<TouchData> touchDataList = new List<TouchData>();
		public uint cursorPosition;
		public uint lastCursorPosition;
		public int status;
		public float previousPT;
		public float lastPT;
		public List<MatrixGlow> matrixProcessGlowList = new List<MatrixGlow>();	
		public MatrixGlowBank matrixNewGlowBank = new MatrixGlowBank();
		public DataToSave dataToSave;
		/// <summary>
		/// Compared with each instrument's mi.number when soloSwitch is on.
		/// </summary>
		public  int  editMatrixIndex = 0;
		public   bool EditMatrixScreen = false;
		public   bool swapScreen = false;
		public   bool editMatrixButton = true;
		/// <summary>
		/// These per-finger arrays are sized by Globals.MAX_FINGER_ID and indexed by finger.
		/// </summary>
		public long[] editMatrixTimer;
		public int[] editMatrixNumber;
		public int[] initialYPos;
		public matrixPlayer player;
		public bool[] readyToEditMatrix;
		public bool onUI;
		public bool soloSwitch;
		public bool automationSwitch;
		public bool[] editMatrixFlag;
		/// <summary>
		/// Indexed [beat, instrument], 16 by 12, as filled in the constructor.
		/// </summary>
		public MatrixRGBCell[,] matrixRGBArray;
		public delayPresetList	delayPresets;
		
		/// <summary>
		/// Main millisecond clock started in Main; audio deltas, disposal waits, key-off fades and
		/// the tutorial blink all read it.
		/// </summary>
		public Stopwatch stopwatch;
		public Stopwatch tempoStopwatch;
		public float playDelta;
		public float playLast;
		public Sce.PlayStation.HighLevel.GameEngine2D.Scene matrixScene;
		public Sce.PlayStation.HighLevel.GameEngine2D.Scene paletteScene;
		public Sce.PlayStation.HighLevel.UI.Scene UIScene;
		
		
		public List<InstrumentInfo> instrumentInfoList;
		
		public TextureInfo textureRGB;
		public talvanixSpriteBank RGBSprites;
		public talvanixSpriteBank RGBSmallSprites;
		public textBank textBank1;
		public textBank textBank2;
		public talvanixSpriteBank emptyCellSprites;
		public talvanixSpriteBank fillCellSprites;
		public talvanixSpriteBank hilightCellSprites;
		public talvanixSpriteBank glassButtonSprites;
		public talvanixSpriteBank glowSprites;
		public talvanixSpriteBank dialSprites;
		public talvanixSpriteBank dialIndicatorSprites;
		public talvanixSpriteBank tutorialSprites;
		public talvanixSpriteBank sliderBGSprites;
		public talvanixSpriteBank sliderGradSprites;
		/// <summary>
		/// Six sheets; index 5 is left out of fade zooming and carries the "TUTORIAL" label, and
		/// RGBSprites are drawn right after index 4.
		/// </summary>
		public SpriteParser[] spriteSheets;		
		
		/// <summary>
		/// Recorded once, at the end of the first Render.
		/// </summary>
		private static long initialRAMSize = 0;
		
		private static float jcnt;
		private static long endTime1;
		private static long endTime2;
		private static long consTime;
		private static int consCount;
		private static int frameCount;
		
		
		/// <summary>
		/// Builds the per-finger arrays and the colour grid; the clocks, scenes, dataToSave and
		/// player are assigned afterwards by Main.
		/// </summary>
		public PlaybackInfo()
		{

			spriteSheets = new SpriteParser[6];
			for(int i = 0; i < spriteSheets.Length; i++)
			{
				spriteSheets[i] = new SpriteParser();
			}
			
			editMatrixFlag = new bool[Globals.MAX_FINGER_ID];
			editMatrixTimer = new long[Globals.MAX_FINGER_ID];
			readyToEditMatrix = new bool[Globals.MAX_FINGER_ID];
			editMatrixNumber = new int[Globals.MAX_FINGER_ID];
			initialYPos = new int[Globals.MAX_FINGER_ID];
			
			int mw, mh;
			
			mw = 16;
			mh = 12;
			matrixRGBArray = new MatrixRGBCell[mw, mh];
			
			for(int beatIndex = 0; beatIndex < mw; beatIndex++)
			{
				for(int instrumentIndex = 0; instrumentIndex < mh; instrumentIndex++)
				{
					matrixRGBArray[beatIndex, instrumentIndex] = new MatrixRGBCell();
				}
			}
			
			
			previousPT = 0;
			lastPT = 0;
			
			automationSwitch = false;
			soloSwitch = false;
			editMatrixIndex = 0;
			swapScreen = false;
			EditMatrixScreen = false;
			editMatrixButton = true;
			
			
			for(int clearIndex = 0; clearIndex < editMatrixNumber.Length; clearIndex++)
			{
				// Every finger slot starts at 1000 with its timer cleared and not ready to edit.
				editMatrixNumber[clearIndex] = 1000;
				editMatrixTimer[clearIndex] = 0;
				readyToEditMatrix[clearIndex] = false;
			}	
			
			status = 1;
			cursorPosition = 0;
		
			delayPresets = new delayPresetList();
			delayPresets.init();
			
		}
		
	
		/// <summary>
		/// Loops forever: under the lock it does nothing until Globals.initialised, then measures
		/// playDelta in ms and runs one audio update. Sleeping outside the lock lets the render
		/// thread take it between updates. The first delta after start equals the total elapsed
		/// time, since the previous value starts at 0.
		/// </summary>
		public static void AUDIO_THREAD()
		{
			float previousSinceLastUpdate = 0;
			float thisSinceLastUpdate;
			
			while(true)
			{
				
				lock(Globals.lock_i)
				{
					Globals.Thread = 1;
					if(! Globals.initialised)
					{
						//Wait for UI Thread to init everything first
					}
					else
					{
						// Needs Globals.playInfo and its stopwatch; Main creates both before the
						// first Render sets initialised.
						thisSinceLastUpdate = Globals.playInfo.stopwatch.ElapsedMilliseconds;
						
						Globals.playInfo.playDelta = thisSinceLastUpdate - previousSinceLastUpdate;
						previousSinceLastUpdate = thisSinceLastUpdate;
							
						// Counts updates since the last frame; Render resets it to 0 each frame.
						Globals.audioUpdates++;
						
						audioUpdateClass.audioUpdate("update0", ref Globals.playInfo);
					}
					
					Globals.Thread = 0;
				}
				Thread.Sleep(1);
			}
		}
		
		
		/// <summary>
		/// Order matters: init creates Globals.graphics before Director.Initialize uses it. The
		/// audio thread is started before playInfo exists, which works only because it waits for
		/// Globals.initialised. The render loop never ends, so Term is reached only if that loop is
		/// left.
		/// </summary>
		public static void Main (string[] args)
		{

			jConsole.WriteLine("start..");
			jConsole.WriteLine("dpiX:" + SystemParameters.DisplayDpiX + " dpiY:" + SystemParameters.DisplayDpiY);
			
			init();
			
			jConsole.WriteLine("init done");
			
			uint width = 500;
			uint height = 4;
			
					
			Director.Initialize(width, height, Globals.graphics);
			
			jConsole.WriteLine("Director init done..");
			
				
			JPGraphics.initFont();
			for(int i = 0; i < Globals.textArray.Length; i++)
			{
				// Every text slot is pre-created empty and placed off-screen.
				Globals.textArray[i] = JPGraphics.addText("", -10,-10,false,1.0f,0,0);
			}
		
			jConsole.WriteLine("start audio thread");	
			Globals.audioThread = new Thread(new ThreadStart(AUDIO_THREAD));	
			Globals.audioThread.Start();
			jConsole.WriteLine("start audio thread done");
			
			PlaybackInfo playInfo = new PlaybackInfo();
			
			
			playInfo.matrixScene = new Sce.PlayStation.HighLevel.GameEngine2D.Scene();
			playInfo.matrixScene.RegisterDisposeOnExitRecursive();
			playInfo.matrixScene.Camera.SetViewFromViewport();
		
			playInfo.paletteScene = new Sce.PlayStation.HighLevel.GameEngine2D.Scene();
			
			playInfo.paletteScene.Camera.SetViewFromViewport();
			playInfo.paletteScene.RegisterDisposeOnExitRecursive();
			
			playInfo.UIScene = new Sce.PlayStation.HighLevel.UI.Scene();

			playInfo.dataToSave = new DataToSave();
			playInfo.editMatrixIndex = 0;
			
			// Published before its stopwatch exists; the audio thread reads the stopwatch only
			// after initialised is set.
			Globals.playInfo = playInfo;
			
			playInfo.stopwatch = new Stopwatch();
			playInfo.tempoStopwatch = new Stopwatch();
			playInfo.stopwatch.Start();
			
			jConsole.WriteLine("timers init done");
			
			playInfo.player = new matrixPlayer(16, 12, playInfo);
			
			// Each live-play cell gets a stable ID and number from its list index and starts
			// stopped. mi.number is compared with editMatrixIndex for solo.
			for(int count = 0; count < playInfo.dataToSave.livePlay.livePlayCellList.Count; count++)
			{
				MatrixInfo mi;
				mi = playInfo.dataToSave.livePlay.livePlayCellList[count];
				mi.stopFlag = true;
				mi.ID = "ID_" + count;
				mi.number = (uint)count;
			}
			
		
			jConsole.WriteLine("matrix init done");
			
			splashScreen.init();

			bool loadingSplash = true;
			
			// Runs until splashScreen.update returns false, checking system events each frame.
			while(loadingSplash)
			{
				SystemEvents.CheckEvents();
				loadingSplash = splashScreen.update();
				splashScreen.render();
			}
			jConsole.WriteLine("splash complete");
			splashScreen.close();
			
			MatrixDisplay.init();
			PaletteDisplay.init();
		
			// EditMatrixScreen is false from the constructor, so startup takes the palette path
			// and shows paletteScene.
			if(playInfo.EditMatrixScreen)
			{
				MatrixEditScreen.matrixWidgetInit(playInfo);
			}
			else
			{
				PaletteScreen.playerWidgetInit(playInfo);
			}
			
			Director.Instance.ReplaceScene(playInfo.paletteScene);
			PaletteDisplay.reset();
			
			bool k = true;
			while(k)
			{
				Render(ref playInfo);
			}
			
			Term();
		}
	
		
		 /// <summary>
		 /// Globals.init runs before initGraphics, which then fills in the graphics fields of
		 /// Globals.
		 /// </summary>
		 public static bool init()
		{
			tutorial.init();
		
			buttonFade.init();
		
			palette.init(0);
		
			InstrumentTrigger.init();
		
			Globals.init();
		
			
			initGraphics();
			
			return true;
		}
		
		
		
		public static bool initGraphics()
		{
			Globals.graphics = new GraphicsContext(0, 0, PixelFormat.Rgba, PixelFormat.Depth16, MultiSampleMode.None);
			
			Globals.graphics.SetViewport(new ImageRect(0, 0, 
												Globals.graphics.Screen.Width, 
												Globals.graphics.Screen.Height));
		    Globals.graphics.SetClearColor(new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
			
			Globals.actualScreenWidth = Globals.graphics.Screen.Width;
			Globals.actualScreenHeight = Globals.graphics.Screen.Height;
			Globals.screenWidth = 854;				//Think this needs to be set to match the images used
			Globals.screenHeight = 480;
			// Drawing uses an 854 by 480 logical screen scaled to the real one; a 960 by 544
			// display gives scales of about 1.124 and 1.133.
			Globals.screenScaleX = (float)Globals.actualScreenWidth/Globals.screenWidth;
			Globals.screenScaleY = (float)Globals.actualScreenHeight/Globals.screenHeight;
			
			return true;			
		}
		
		
	
		/// <summary>
		/// Disposes the graphics context, then aborts the audio thread.
		/// </summary>
		public static void Term ()
		{	
			Globals.graphics.Dispose();
			Globals.audioThread.Abort();
		}
		
		public static void triggerAudioUpdate()
		{		
		}
		
		
		/// <summary>
		/// Draws one frame. Loads, resets, input, screen swaps and fades run under Globals.lock_i
		/// so no audio update interleaves with them; sprite drawing, UI rendering and the buffer
		/// swap run outside it, except PostSwap. Always returns true.
		/// </summary>
		public static bool Render(ref PlaybackInfo playInfo)
		{
			long totalms = 0;
			bool bret;
			
			
			
			
			lock(Globals.lock_i)
			{
				
				Globals.graphics.SetClearColor(new Vector4(0.01953125f, 0.15625f, 0.41015625f, 1.0f));
				Globals.graphics.Clear();
				
				// Before a tutorial replaces the matrix, playback is stopped and the current
				// livePlay is saved to /Documents/temp.xml; that file is reloaded when the replay
				// ends or is cancelled by a touch.
				if(tutorial.requestTutorialLoad != "")
				{
					Globals.stopAllPlayingFlag = true;
					
					LoadSave.createSaveData("tempfile", Globals.playInfo.dataToSave.livePlay, "/Documents/temp.xml");
					
					jConsole.WriteLine("load tutorial");
					
					Globals.playInfo.touchDataList.Clear();
					Globals.optionsMenu.close(ref Globals.playInfo.UIScene);
					Globals.resetAll();
					
					tutorial.deSerializeXML(tutorial.requestTutorialLoad);					
					tutorial.requestTutorialLoad = "";
					
					tutorial.startReplay();
				}
				
				if(Globals.requestMatrixLoad != "")
				{
					
					Globals.stopAllPlayingFlag = true;
					
					bret = false;
				
					jConsole.WriteLine("Load:" + Globals.requestMatrixLoad);
				
					// unpackData reports through bret; livePlay is replaced only when bret stays
					// false.
					LivePlay lp = LoadSave.unpackData(ref bret, Globals.requestMatrixLoad);
				
					if(bret == false)
					{
						Globals.playInfo.dataToSave.livePlay = lp;
					}
				
					Globals.optionsMenu.close(ref Globals.playInfo.UIScene);
					Globals.requestMatrixLoad = "";
				}
				 
				
				if(credits.displaying == true)
				{
					bool action;
					action = credits.scroll();
					if(action)
					{
						credits.close(ref Globals.playInfo.UIScene);
					}	
				}
			
				totalms = playInfo.stopwatch.ElapsedMilliseconds;
				
				SystemEvents.CheckEvents();
				
				// Toggles between the palette and matrix-edit scenes, rebuilding the target
				// screen's widgets; the transition state machine below requests it once the
				// fade-out completes.
				if(playInfo.swapScreen == true)
				{
					playInfo.swapScreen = false;
					GC.Collect();
					
					if(playInfo.EditMatrixScreen)
					{
						playInfo.EditMatrixScreen = false;
						playInfo.matrixProcessGlowList.Clear();
						
						PaletteScreen.playerWidgetInit(playInfo);
						PaletteDisplay.reset();
						
						playInfo.paletteScene.ScheduleUpdate(1);
						playInfo.paletteScene.RegisterDisposeOnExitRecursive();
						Director.Instance.ReplaceScene(playInfo.paletteScene);	
						
					}
					else
					{
						
						if(Globals.contextMenu != null)
						{
								jConsole.WriteLine("Remove ContextMenu!");
								
								Globals.contextMenu.close(ref Globals.playInfo.UIScene);
								Globals.contextMenu = null;
						}
						
						playInfo.EditMatrixScreen = true;
								
						MatrixEditScreen.matrixWidgetInit(playInfo);
						MatrixDisplay.reset();
						playInfo.matrixScene.RegisterDisposeOnExitRecursive();
						Director.Instance.ReplaceScene(playInfo.matrixScene);	
					}
				
				}
				

				JPGraphics.initText();

				// Touches are fetched once per frame and given to the UI system first; while a
				// message box is up they are cleared so the screens see none.
				playInfo.touchDataList = Touch.GetData(0);
				
				UISystem.Update(playInfo.touchDataList);
				if(Globals.messageBox)
				{
					playInfo.touchDataList.Clear();							//For the moment little hack..
				}
				
				// With no touches the finger IDs are reset; any touch during a tutorial replay
				// cancels it and restores the saved matrix.
				if(playInfo.touchDataList.Count == 0)
				{
					Globals.resetFingerIDs(ref PaletteDisplay.touchDownCount);
					
				}
				else
				{
					
					//Cancel display
					if(tutorial.replayMode == true)
					{
						tutorial.replayMode = false;
						Globals.requestMatrixLoad = "/Documents/temp.xml";
						
						if(playInfo.EditMatrixScreen)
						{
							PaletteScreen.initScreenSwap(Globals.playInfo, 0);
						}
						playInfo.touchDataList.Clear();
					}
					
				}
				
				// Acts only on an Ok result, but disposes and nulls the finished dialog either
				// way, so it is handled once.
				if(Globals.textBoxInfo.textInput != null 
					&& Globals.textBoxInfo.textInput.State == CommonDialogState.Finished)
				{
					
					if(Globals.textBoxInfo.textInput.Result == CommonDialogResult.Ok)
					{
						
						if(Globals.textBoxInfo.ID == "SAVE")
						{
							jConsole.WriteLine("SAVE DATA: " + Globals.textBoxInfo.textInput.Text);
						
						
							LoadSave.createSaveData(Globals.textBoxInfo.textInput.Text, Globals.playInfo.dataToSave.livePlay,
									Globals.fileMenu.getFileName(Globals.textBoxInfo.index));
						
							FileAccess.sketchFileInfo.init();			//Rebuild list
						}
						else if(Globals.textBoxInfo.ID == "SAVE TUT")
						{
							tutorial.saveXML(Globals.SaveRootFolder + "Tutorials/" + Globals.textBoxInfo.textInput.Text + ".xml", 
											"Tutorial 1", 
											"Demonstrate Trellis Features");
						}
						
						if(Globals.fileMenu != null)
					 		Globals.fileMenu.close(ref Globals.playInfo.UIScene);
					
					 	Globals.optionsMenu.close(ref Globals.playInfo.UIScene);
					
					
					}
					
					Globals.textBoxInfo.textInput.Dispose();
					Globals.textBoxInfo.textInput = null;
					
				}
				
				
				bool outsideWidgetTouchExists = false;

				//pressed
				for(int i = 0; i < playInfo.touchDataList.Count; i++)
				{
	
					if(playInfo.touchDataList[i].Status == TouchStatus.Down)
					{
						outsideWidgetTouchExists = true;
						break;
					}
				}
				
				if(outsideWidgetTouchExists)
				{
					if(credits.displaying == true)
					{
						credits.close(ref Globals.playInfo.UIScene);
					}
					else
					{
					

						if(Globals.fileMenu != null)
					 		Globals.fileMenu.close(ref Globals.playInfo.UIScene);
					
					 	if(Globals.optionsMenu != null)
					 		Globals.optionsMenu.close(ref Globals.playInfo.UIScene);
					
						if(Globals.instrumentsMenu != null)
					 	{
					 		Globals.instrumentsMenu.close(ref Globals.playInfo.UIScene);
							Globals.instrumentsMenu = null;
							if(tutorial.createTutorial)
							{
								tutorial.createEntry(Globals.screenWidth/2, 
														Globals.screenHeight/2, 
														tutorial.widget.closeInstMenu, 
														tutorial.action.on);
								tutorial.finishEntry("");
							}
					 	}

						if(Globals.effectsMenu != null)
					 	{
							jConsole.WriteLine("HERE");
					 		Globals.effectsMenu.close(ref Globals.playInfo.UIScene);
							Globals.effectsMenu = null;
							if(tutorial.createTutorial)
							{
								tutorial.createEntry(Globals.screenWidth/2,
													 Globals.screenHeight/2, 
													tutorial.widget.closeEchoMenu, 
													tutorial.action.on);	
								tutorial.finishEntry("", 0f);
							}
					 	}
					
					}
				}
				
				if(playInfo.EditMatrixScreen)
				{
					MatrixEditScreen.matrixDraw(playInfo, Globals.fader.fadeTimeRatio);
					if(Globals.fader.status)
					{
						MatrixEditScreen.matrixGraphicAndUIUpdate(playInfo);
					}
				}
				else
				{
					PaletteScreen.paletteDraw(playInfo, Globals.fader.fadeTimeRatio);
			
					if(Globals.fader.status)
					{
						PaletteScreen.paletteGraphicAndUIUpdate(playInfo);
					}
				}
		
			
				
				Globals.audioUpdates = 0;
				
				jcnt = playInfo.stopwatch.ElapsedMilliseconds;
				
				Globals.Thread = 0;
				
				// While fading, fadeRatio sets sprite zoom and button alpha on the current screen;
				// the palette also moves its zoom point with an overshoot curve, at the source
				// when pos is 1 and at the destination when pos is 0.
				if(!Globals.fader.status)	//Fading
				{
					Globals.fader.update();
					
					float alpha;
					
					alpha = Globals.fader.fadeRatio;
					
					if(playInfo.EditMatrixScreen)
					{
			
						for(int j = 0; j < playInfo.spriteSheets.Length; j++)
						{
							if(j != 5)
								playInfo.spriteSheets[j].spriteTexture.setZoom(alpha, alpha);
						}
			
						playInfo.textBank1.zoom(alpha);
					
						//Buttons...
						matrixPlayer mp = playInfo.player;
						for(int i = 0; i < mp.buttonCount; i++)
						{
							mp.matrixScreenButton[i].imageButton.Alpha = alpha;
						}
					
					
					}
					else
					{
						//zoom +- aswel as alpha
						float pos;
						pos = Sce.PlayStation.HighLevel.UI.AnimationUtility.OvershootInterpolator(0.0f, 1.0f, alpha);
						
						float curX, curY;
						curX = paletteDisplayInfo.zoomSourcePosX * pos + paletteDisplayInfo.zoomDestPosX * (1 - pos);
						curY = paletteDisplayInfo.zoomSourcePosY * pos + paletteDisplayInfo.zoomDestPosY * (1 - pos);
						paletteDisplayInfo.zoomCurrentPosX = (int)curX;
						paletteDisplayInfo.zoomCurrentPosY = (int)curY;
						
					
			
						for(int j = 0; j < playInfo.spriteSheets.Length; j++)
						{
							if(j != 5)
								playInfo.spriteSheets[j].spriteTexture.setZoom(alpha, alpha);
						}
			
						playInfo.textBank1.zoom(alpha);
					
						//Buttons...
						matrixPlayer mp = playInfo.player;
						for(int i = 0; i < mp.buttonCount; i++)
						{
							mp.paletteScreenButton[i].imageButton.Alpha = alpha;
						}
					
					}
				}
				
			
				//Screen swap
				if(Globals.transitionFlag && Globals.fader.status)
				{
					if(Globals.transitionState == 0)
					{
						Globals.fader.initialise(0.0f, 1000);
						Globals.transitionState = (Globals.transitionState + 1);   
					}
					else if(Globals.transitionState == 1)
					{
						playInfo.swapScreen = true;
						Globals.transitionState = (Globals.transitionState + 1); 
						Globals.fader.initialise(1.0f, 1000);
					}
					else
					{
						Globals.transitionFlag = false;
					}
				
				
				}
				
			}
			

			// processReplay returning true means the replay is complete, so the saved matrix is
			// reloaded and the palette screen restored.
			if(tutorial.processReplay())		//Check playback is complete..
			{
				//Reset...
				Globals.requestMatrixLoad = "/Documents/temp.xml";
				
				if(playInfo.EditMatrixScreen)
				{
					PaletteScreen.initScreenSwap(Globals.playInfo, 0);
				}
			}
			else if(tutorial.replayMode == true)
			{
				//Display progress bar and "TUTORIAL" text.
				long millisec;
				millisec = playInfo.stopwatch.ElapsedMilliseconds;
				millisec = millisec % 1000;
				
				// Shown for the first 750 ms of each second, so the label blinks.
				if(millisec < 750)
				{
					float text_width, text_height;
					text_width = Globals.screenWidth / 8;
					text_height = 20;
					playInfo.spriteSheets[5].addSprite("TUTORIAL", Globals.screenWidth/2 - (int)(text_width/2), 5, (uint)(text_width), (uint)(text_height), palette.white, 0);
				}
							
				float length;
				length = tutorial.replayTimer.ElapsedMilliseconds;
				// Fraction of the replay done; for example 30000 of 60000 ms gives a bar half of
				// screenWidth, 427 on 854.
				length = length / tutorial.totalLengthMs;
				
				playInfo.RGBSprites.addSprite(0,0,(uint)Globals.screenWidth, 30, new UIColor(0,0,0,0.5f), 0);
				playInfo.RGBSprites.addSprite(0,5,(uint)(length*Globals.screenWidth), 20, new UIColor(1,0,0,0.5f), 0);
			}

			
			endTime1 = playInfo.stopwatch.ElapsedMilliseconds;
				endTime1 = playInfo.stopwatch.ElapsedMilliseconds - endTime1;
				
			
			
			buttonFade.update();	//Immediate mode sprites need to be refreshed for each frame
			
			// Draw order sets layering: sheets 0 to 4, then RGBSprites, then sheet 5; text banks
			// come after all sprites.
			for(int i = 0; i < playInfo.spriteSheets.Length; i++)
			{
				playInfo.spriteSheets[i].spriteTexture.drawSpriteList();
				if(i == 4)
				{
					playInfo.RGBSprites.drawSpriteList();
				}
				
			}
			
			playInfo.textBank1.draw();		//draw after x sprites ( so the non transparent parts dont cover practically everything!)
			playInfo.textBank2.draw();
			
			if(Globals.contextMenu != null)
			{
				Globals.contextMenu.fadeUpdate();
			}
			
		
			
			UISystem.Render();
			
			
			{
			
				endTime2 = playInfo.stopwatch.ElapsedMilliseconds - totalms;
				frameCount++;
				
				consTime += endTime1;
				consCount++;
				// consTime sums endTime1 and is cleared every 10 frames.
				if(consCount == 10)
				{
					consTime = 0;
					consCount = 0;
				}
			}
			
			
		
				// The swap runs outside the lock; only PostSwap takes it again.
				Globals.graphics.SwapBuffers();
				
					lock(Globals.lock_i)
					{
						Director.Instance.PostSwap();
					}
			
			// Set after the first full frame, which lets the audio thread start updating.
			Globals.initialised = true;
			
			//For logging RAM usage
			if(initialRAMSize == 0)
			{
				initialRAMSize = GC.GetTotalMemory(false);
			}
			
			
			return true;
		}
		
	}
}
