/*
 * Holds the program's shared state as static fields and manages a fixed pool of touch slots that
 * map raw finger IDs to small indexes. init must run first: it builds the 20 finger slots, the
 * 64-label text array and a 32×32 grid of MatrixRGBCell, and sets the default instrument indexes.
 * getFingerIDIndex finds or claims a slot, while clearFingerID and resetFingerIDs release slots
 * and keep a caller's touch count in step. resetAll returns the first 32 live-play cells and the
 * tempo to defaults.
 */
using System;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using System.Threading;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Env = Sce.PlayStation.Core.Environment;




namespace MusicMatrix
{
	/// <summary>
	/// One touch slot: status is true while the slot is held by the finger whose ID is stored.
	/// </summary>
	public class fingerInfo
	{
		public bool status;
		public int ID;
	}

	public static class jConsole
	{
		/// <summary>
		/// Empty body, so every jConsole.WriteLine call in these files has no effect.
		/// </summary>
		public static void WriteLine (string text)
		{
		}

	}
	public static class Globals
	{

		public static textInputInfo textBoxInfo 		= new textInputInfo();

		public static Sce.PlayStation.HighLevel.GameEngine2D.Label[] textArray= null;				
		public static float fadeScaler = 0.0f;
		public static bool stopStatus = false;
		public static fileLoadSave_Matrix copyPasteMatrixData = null;

		public static int infoXPos = 20;
		public static string editDial = "";

		public static bool centerDialPos = false;
		public static float matrixFade = 1.0f;
		public static float matrixFade2 = 1.0f;
		public static bool mutexON = true;
		public static int COLOR_RANGE = 40;
		public static ContextMenu contextMenu = null;
		public static OptionsMenu optionsMenu = null;
		public static tempoSlider tempoSlider = null;
		public static InstrumentsMenu instrumentsMenu = null;

		public static int fileNameIndex = 0;
		public static EffectsMenu effectsMenu = null;
		public static bool stopAllPlayingFlag = false;
		public static bool resumePlayingFlag = false;
		public static bool resumeTriggered = false;
		public static bool transitionFlag = false;		
		public static int transitionState = 0;
		public static int Thread = 0;		

		/// <summary>
		/// Bundled files are read under LoadRootFolder; user files are written under
		/// SaveRootFolder.
		/// </summary>
		public static readonly String LoadRootFolder		= "/Application/";
		public static readonly String SaveRootFolder		= "/Documents/";

		public static GraphicsContext graphics;
		public static int screenWidth;
		public static int screenHeight;
		public static int actualScreenWidth;
		public static int actualScreenHeight;
		
		public static float screenScaleX;		
		public static float screenScaleY;
		
		public static Random rnd = new Random();
		
		public static bool initialised = false;

		/// <summary>
		/// Number for the next saved sketch; sketchFileInfo.init sets it to the highest existing
		/// prefix plus one.
		/// </summary>
		public static uint fileIndex = 0;

		public static float fade = 1.0f;
		
		public static UInt32 totalActiveMatrix = 0;
		public static Thread audioThread = null;
		
		public static MatrixRGBCell[][] tmpArray;

		public static int audioUpdates = 0;
		
		public static PlaybackInfo playInfo = null;
		
		public static int playingMatrices = 0;
		
		public static float noiseGateVolume = 1.0f;
		
		public static byte insBreakBeatIndex = 0;
		
		public static byte insSynthIndex = 0;
		public static byte insDrumsIndex = 0;
		
		public static bool messageBox 			= false;
		
		public static int activeCount = 0;
		public static int playingCount = 0;
		
		public static faderClass fader = new faderClass();
		public static int maxSampleCount;
		
		
		public static fileList fileMenu = null;			
		public static string saveFileName= "";
		
		public static object lock_i = new object();

		/// <summary>
		/// Edit modes run from 0 to EDIT_LAST_TYPE, which equals the highest mode.
		/// </summary>
		public static readonly int EDIT_ONLY = 0;
		public static readonly int EDIT_TRIGGER_AUDIO_ONLY = 1;
		public static readonly int EDIT_AUTOMATION = 2;
		public static readonly int EDIT_LAST_TYPE = 2;

		public static string requestMatrixLoad = "";
		public static int editType = EDIT_ONLY;
		public static int fileMenuIndex = 0;

		public static fingerInfo[] fingerData;
		
		/// <summary>
		/// Returns the slot already held by fingerID, else claims the first free slot, else -1 when
		/// all slots are held. The held-slot pass runs first so a tracked finger keeps its slot.
		/// For example, with slots 0 and 1 held by IDs 5 and 9, ID 9 returns 1 and a new ID 4 takes
		/// slot 2.
		/// </summary>
		public static int getFingerIDIndex(int fingerID)
		{
			int i;
			for (i = 0; i < fingerData.Length; i++) {
				if (fingerData [i].status) {
					if (fingerData [i].ID == fingerID) {
						return i;
					}
				}
			}

			for (int j =  0; j < fingerData.Length;j++) {
				
				if (!fingerData[j].status) {
					fingerData [j].status = true;
					fingerData [j].ID = fingerID;
					return j;
				}
				
			}
			
			return -1;
		}
		
		/// <summary>
		/// For callers without a count: a local count of 1000 absorbs the decrement.
		/// </summary>
		public static bool clearFingerID(string ID, int fingerID)
		{
			int touchCount = 1000;
			return clearFingerID (ID, fingerID, ref touchCount);
		}
		/// <summary>
		/// Frees the first held slot whose ID matches and decrements touchCount, clamping it at 0.
		/// Returns false and leaves the count unchanged when no slot matches.
		/// </summary>
		public static bool clearFingerID(string ID, int fingerID, ref int touchCount)
		{
			for (int i =0; i < fingerData.Length; i++) {
				
				if (fingerData [i].status) {
					if (fingerData [i].ID == fingerID) {
						fingerData[i].status = false;
						touchCount--;
						
						if (touchCount < 0) {
							touchCount = 0;
							jConsole.WriteLine ("ERROR: touchCount out of range");
						}
						
						return true;
						
					}
				
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Frees every slot and zeroes the caller's count.
		/// </summary>
		public static void resetFingerIDs(ref int touchCount)
		{
			for (int i =0; i < fingerData.Length; i++) {
				fingerData[i].status = false;
			}
			
			touchCount = 0;
		}
	
		/// <summary>
		/// One character per slot, * for held and - for free; e.g. slots 0 and 2 held gives *-*
		/// followed by 17 dashes.
		/// </summary>
		public static void getFingersStatus(ref string s1)
		{
			string tmp = "";
			
			for (int i =0; i < fingerData.Length; i++) {
				
				if (fingerData[i].status) {
					tmp += "*";
				}
				else {
					tmp += "-";
				}
				
			}	
			
			s1 = tmp;
		}
		
		public static readonly int MAX_FINGER_ID = 20;
		/// <summary>
		/// Must run before any finger function, since those index fingerData.
		/// </summary>
		public static void init()
		{
		
			fingerData = new fingerInfo[MAX_FINGER_ID];
			
			//initialise fingerData
			for (int i=0; i < fingerData.Length; i++) {
				fingerData[i] = new fingerInfo();
				fingerData[i].status = false;
			}
			
			textArray = new Sce.PlayStation.HighLevel.GameEngine2D.Label[64];
			
			
			// centerDialPos has to be set before init to move the info column.
			if (centerDialPos) {
				infoXPos = 650;
			}	
					
		
			byte x = 32;
			byte y = 32;
			tmpArray = new MatrixRGBCell[x][];
			for (int j=0;j<x;j++)
			{
				tmpArray[j] = new MatrixRGBCell[y];
				for (int i=0;i<y;i++)
				{
					tmpArray[j][i] = new MatrixRGBCell();
				}
			}
			
			/////////////////////////////////
			//index to standard instruments
			
			insSynthIndex 		= 0;
			insDrumsIndex 		= 1; 
			insBreakBeatIndex = 2;

			maxSampleCount  = 32;
			
			activeCount = 0;
			playingCount = 0;
		}
	
		/// <summary>
		/// Needs playInfo with at least 32 live-play cells. Clears each cell's pattern and settings
		/// and sets the tempo to 130, moving the first palette slider to the same value. Then it
		/// raises stopAllPlayingFlag and clears the resume and stop flags.
		/// </summary>
		public static void resetAll()
		{		
			
			for (int i =0; i < 32; i++) {
				
				MatrixInfo info = playInfo.dataToSave.livePlay.livePlayCellList[i];
				info.clearArray();
				info.volume		= 1.0f;
				info.transpose	= 0;
				info.icon		= 0;
				info.FXType		= 0;
				info.instrument = 0;
				
				info.onceOffFlag = false;
				
			}
			
			Globals.playInfo.dataToSave.livePlay.BPM = 130;
			paletteDisplayInfo.sliderList[0].setYPos(130);
			
			Globals.stopAllPlayingFlag	= true;
			Globals.resumePlayingFlag 	= false;	
			Globals.stopStatus 			= false;
		}

	}
}
