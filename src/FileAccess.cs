/*
 * Loads the app's startup data on a background thread and reports progress to a caller that calls
 * loadAllData repeatedly. The first call to loadAllData starts LOAD_THREAD. Later calls turn the
 * shared filesLoaded counter into a 0–1 progress value until the thread ends. At that point it
 * builds textures from the bytes the thread read and sets loadComplete. The thread reads the layer
 * images as raw bytes, then instruments with their sound samples, icons, user sketches and
 * tutorials, and each loaded file bumps the counter through fileLoadComplete.
 */
using System;
using System.IO;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Env = Sce.PlayStation.Core.Environment;
using System.Threading;

using System.Collections.Generic;

namespace MusicMatrix
{
	public static class FileAccess
	{
		/// <summary>
		/// Set on the first loadAllData call so the loader thread is started once; later calls
		/// check loadThread instead.
		/// </summary>
		public static bool startLoadAll = false;
		public static Thread loadThread = null;
		
		/// <summary>
		/// Written by the loader thread and read by loadAllData on the caller's thread with no
		/// lock; it only grows.
		/// </summary>
		public static int filesLoaded = 0;
		/// <summary>
		/// Starting denominator for progress; fileLoadComplete raises it whenever more files finish
		/// than this, so the ratio stays at or below 1.
		/// </summary>
		public static int totalFiles = 178;
		
		/// <summary>
		/// Once true, loadAllData returns true at once without touching progress or building
		/// textures again.
		/// </summary>
		public static bool loadComplete = false;
		
		/// <summary>
		/// Sixteen RGB rows with each channel in 0–1, picked by setRGB with a 4-bit index, so
		/// instrument colours repeat every 16 instruments.
		/// </summary>
		private static float[,] RGBArray = new float[,]{
		{0.5f, 1.0f, 0.5f,},
		{1.0f, 0.0f, 0.0f, },
		{0.0f, 0.0f, 1.0f, },
		{0.0f, 1.0f, 0.0f, },
		{1.0f, 1.0f, 0.0f, },
		{1.0f, 0.0f, 1.0f, },
		{0.0f, 1.0f, 1.0f, },
		
		{0.5f, 1.0f, 1.0f, },
		{1.0f, 0.5f, 1.0f, },
		{0.0f, 0.5f, 0.5f, },
		{0.5f, 0.5f, 1.0f, },
		{1.0f, 1.0f, 0.5f, },
		{0.0f, 0.5f, 1.0f, },
		{1.0f, 0.0f, 0.5f, },
		{0.5f, 0.0f, 1.0f, },
		
		{0.5f, 0.5f, 0.0f, }};

		
		/// <summary>
		/// Call repeatedly until it returns true. The first call starts the thread, returns false
		/// and leaves progress unchanged. While the thread runs, progress is filesLoaded /
		/// totalFiles, e.g. 89 of 178 gives 0.5. Once the thread has ended, progress becomes 1 and
		/// textures are built on this thread.
		/// </summary>
		public static bool loadAllData(ref float progress)
		{
			if (loadComplete)
				return true;
			
			if (startLoadAll == false)
			{
				
				jConsole.WriteLine ("start load thread..");
				
				loadThread = new System.Threading.Thread(new ThreadStart(FileAccess.LOAD_THREAD));
				loadThread.Start ();
				
				startLoadAll = true;
				return false;
			}
			
			if (!loadThread.IsAlive)
			{
				jConsole.WriteLine ("All Loaded (file count:"+totalFiles+")");
				progress = 1.0f;
				
				
				
				// Reached only after the thread has ended, so iconBank.count and its byte arrays
				// are complete before textures are made from them.
				iconBank.patchTextures();
				Globals.playInfo.player.patchTextures(Globals.playInfo);
				
				loadComplete = true;
				
				return true;
			}
			else
			{
				progress = (float) filesLoaded / totalFiles;
				
			}
				
			return false;
		}

			
		/// <summary>
		/// Counts one finished file and raises totalFiles if the count passes it, e.g. the 179th
		/// file with a total of 178 makes both 179. The 2 ms sleep runs on the calling thread, so
		/// the loader pauses after each file.
		/// </summary>
		public static void fileLoadComplete()
		{
			filesLoaded++;
			
			if (filesLoaded > totalFiles)
			{
				totalFiles = filesLoaded;
			}

			Thread.Sleep(2);
		}
		
		/// <summary>
		/// Runs on the background thread. textureBank.init must come before the layer loads that
		/// fill it. The instrument step appends three racks to the player's rack list and indexes
		/// them as 0–2.
		/// </summary>
		public static void LOAD_THREAD()
		{
			jConsole.WriteLine ("load thread started..");
			textureBank.init();
						
			//rule cannot call system libs from other thread, so pre-load layer images

			int i = 0;
			// One PNG per sprite-sheet layer, stored as bytes only, at layerN/layerN.png for N
			// from 0 to spriteSheets.Length − 1.
			for ( ; i < Globals.playInfo.spriteSheets.Length;i++)
				textureBank.loadTexture (Globals.LoadRootFolder + "SpriteSheets/layer"+i+"/layer"+i+".png");
			
			List<RackBankInfoList> rackBankInfoList = Globals.playInfo.player.rackBankInfoList;
			
			loadInstrumentData(rackBankInfoList);
				
			iconBank.init();
			
			sketchFileInfo.init();	
			
			tutorialFileInfo.init();				
	
			
			jConsole.WriteLine ("load thread complete..");

		}
		
		/// <summary>
		/// Overwrites r, g and b with a table row. i is masked to 0–15, e.g. 18 becomes 2 and
		/// yields (0, 0, 1).
		/// </summary>
		public static void setRGB (uint i, ref float r, ref float g, ref float b)
		{
			i &= 15;
			
			r = RGBArray [i, 0];
			g = RGBArray [i, 1];
			b = RGBArray [i, 2];
		}
		
		/// <summary>
		/// Reads the instrument list from XML, appends three empty racks, then builds one
		/// InstrumentBankInfo per instrument and adds it to the rack its number names. Returns
		/// false when the file is missing or an instrument fails a check. Instruments added before
		/// that failure stay in their racks, and their samples stay loaded.
		/// </summary>
		public static bool loadInstrumentData (List<RackBankInfoList> rackBankInfoList)
		{
			
			string filePath = Globals.LoadRootFolder + "data/preset_instruments.xml";
			
			string xmlText;
			bool status = System.IO.File.Exists(filePath);
			
			if (!status)
			{
				jConsole.WriteLine("File not found:" + filePath);
				return false;
			}
			else
			{
				xmlText = File.ReadAllText (filePath);
				fileLoadSave_TopLevelInstrument topLevelNode = LoadSave.deSerializeXMLToInstrumentBank(xmlText);				
				
				//add 3 empty ribbons:
				for (int i=0; i < 3; i++)
				{
					// Rack numbers 0–2 index rackBankInfoList directly, so they land on these
					// three entries only if the list was empty on entry.
					RackBankInfoList r = new RackBankInfoList();
					r.instrumentBankInfoList = new List<InstrumentBankInfo>();
					rackBankInfoList.Add (r);
				}
				
				for (int i =0; i < topLevelNode.instrumentData.Count; i++)
				{					
					fileLoadSave_Instrument instrument = topLevelNode.instrumentData[i];	
					
					jConsole.WriteLine(i + ": Creating Instrument: " + instrument.name + " (rack:" + instrument.rack + ")");
					
					InstrumentBankInfo infoX;
				
						infoX = new InstrumentBankInfo();
					
					
					infoX.soundBank = new List<Sound> ();

					string instrumentPath = Globals.LoadRootFolder + topLevelNode.instrumentRootFolder + instrument.InstrumentFolder;
					jConsole.WriteLine ("inspath:" + instrumentPath);
					// Every file in the instrument folder becomes a sample in ordinal name order,
					// so the sound at index k is the kth file by name.
					string[] files = FileAccess.getFilesInFolder (instrumentPath);
						
						
					foreach (string file in files) 
						{
							filePath = file;							
							jConsole.WriteLine ("loading sample: " + filePath);
							
							infoX.soundBank.Add (new Sound(filePath));
						
							// Each sample counts as one progress step.
							FileAccess.fileLoadComplete();
						}
					
					
					// Checked after the samples are loaded, so a bad rack still costs the sample
					// reads and their progress steps.
					if (instrument.rack < 0 || instrument.rack > 2)
					{
						jConsole.WriteLine ("InstrumentLoad Error: Invalid Rack");
						return false;
					}
					infoX.rack = instrument.rack;
					
					// These values are replaced by setRGB below, so the colour comes from the
					// instrument's position: i = 19 masks to 3 and gets (0, 1, 0).
					infoX.r = instrument.r;
					infoX.g = instrument.g;
					infoX.b = instrument.b;
					
					{
						
						byte insIndex = (byte) (i & 15);
						setRGB (insIndex, ref infoX.r, ref infoX.g, ref infoX.b);
							
						// Any channel outside 0–1 ends the whole load with false.
						if (infoX.r > 1 || infoX.r < 0)
						{
							jConsole.WriteLine("r out of range " + infoX.r);
							return false;
						}
						if (infoX.g > 1 || infoX.g < 0)
						{
							jConsole.WriteLine("g out of range " + infoX.g);
							return false;
						}
						if (infoX.b > 1 || infoX.b < 0)
						{
							jConsole.WriteLine("b out of range " + infoX.b);
							return false;
						}
						
						
						infoX.name = instrument.name;						
						infoX.transpose = instrument.transpose;
						
						
						
						
						// The rack was checked to be 0–2 above, and the three racks added earlier
						// make those indexes exist.
						rackBankInfoList[infoX.rack].instrumentBankInfoList.Add (infoX);						
					}
	
				}
				
				return true;
			}
	
		}	
			
		/// <summary>
		/// Sorted by ordinal comparison so callers get a fixed order; icon slots and instrument
		/// sample indexes depend on it.
		/// </summary>
		public static string[] getFilesInFolder (string path)
		{
			string[] files = System.IO.Directory.GetFiles (path);
			System.Array.Sort (files, System.StringComparer.Ordinal);
			
			return files;
		}

		/// <summary>
		/// Returns subfolder paths in the order the file system gives them, unsorted.
		/// </summary>
		public static string[] getFoldersInFolder (string path)
		{
			
			string[] files = System.IO.Directory.GetDirectories (path);
			
			return files;
		}

		/// <summary>
		/// Seeds the save folder's UserData with the bundled UserData files. A file is copied only
		/// when its name is not there yet, so existing user files are not overwritten. Contents are
		/// copied as text. Returns true whenever it completes.
		/// </summary>
		public static bool copyUserDataDir()
		{
			if (!System.IO.Directory.Exists (Globals.SaveRootFolder + "UserData"))
			{
				System.IO.Directory.CreateDirectory (Globals.SaveRootFolder + "UserData");
			}
			
			string[] files = System.IO.Directory.GetFiles (Globals.LoadRootFolder + "data/UserData");
			
			foreach (string fName in files)
			{

				// Drops a fixed number of leading characters from the full path; the rest becomes
				// the name under the save folder.
				string s = fName.Remove(0,27);
				
				
				//check if file exits first on the documents directory
				//if so - ignore
				//otherwise copy over
				
				if (!System.IO.File.Exists (Globals.SaveRootFolder + "UserData/" + s))
				{
					//create file in documents
					System.IO.File.Create(Globals.SaveRootFolder + "UserData/" + s).Dispose();
					string t = System.IO.File.ReadAllText	(fName);     
					
					System.IO.File.WriteAllText (Globals.SaveRootFolder + "UserData/" + s, t);
				}
			}	
			
		
			
				return true;
			
		}
		
		
		
		
		
		/// <summary>
		/// Last-write time as abbreviated weekday, day, abbreviated month, four-digit year and
		/// 24-hour time.
		/// </summary>
		public static string getFileDateTime (string path)
		{
			return System.IO.File.GetLastWriteTime (path).ToString ("ddd, dd MMM yyyy HH':'mm':'ss");
		}
		
		

		/// <summary>
		/// Appends an underscore, a 17-digit local timestamp to the millisecond and .xml to
		/// context; two calls in the same millisecond give the same name.
		/// </summary>
		public static string GenerateFileName(string context)
        {
            return context + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml";
        }

		/// <summary>
		/// One entry in the sketch listing: full path, formatted last-write time, title and the
		/// saved deletable flag.
		/// </summary>
		public class fileData
		{		
			public string fileName;
			public string lastWrite;
			public string title;
			public string info;

			public bool deletableFlag;
		}
		public class tutorialFileData
		{		
			public string fileName;
			public string title;
			public string info;
		}
		
		/// <summary>
		/// Lists each tutorial XML in the Tutorials folder in ordinal name order. Entries that fail
		/// to parse are skipped and not counted toward progress.
		/// </summary>
		public static class tutorialFileInfo
		{
			public static List <tutorialFileData> file;
			
			public static void init()
			{	
					file = new List<tutorialFileData>();
				
					int i = 0;
				
					string[] fileNames = FileAccess.getFilesInFolder (Globals.LoadRootFolder + "Tutorials");
					file.Clear ();		
					
					for (i = 0;i < fileNames.Length; i++)
					{					
						jConsole.WriteLine ("loading:" + fileNames[i]);
						tutorialInfoList tutList = tutorial.deSerializeXML (fileNames[i]);
						
						if (tutList != null)
						{
							tutorialFileData info = new tutorialFileData();
							info.fileName = fileNames[i];		
							info.title = tutList.title;
							info.info = tutList.info;
							// A missing title is shown as (no name).
							if (info.title == null) 
							{
								info.title = "(no name)";		
							}
							else 
							{		
								jConsole.WriteLine ("name:" + info.title);
							}
						
							file.Add(info);
							
							FileAccess.fileLoadComplete();
						}
						else
						{
							jConsole.WriteLine ("error. corrupt data");
						}
					}
				}
		}
		
		/// <summary>
		/// Builds the sketch listing from the save folder and sets Globals.fileIndex to one more
		/// than the highest five-digit name prefix found.
		/// </summary>
		public static class sketchFileInfo
		{
			public static List <fileData> file;
			
			public static void init()
			{	
				
				file = new List<fileData>();
				
				// Copying first lets bundled sketches appear in the listing and count toward the
				// next index.
				FileAccess.copyUserDataDir();
				
					int i = 0;
				
					string[] fileNames = FileAccess.getFilesInFolder (Globals.SaveRootFolder + "UserData");
					
					uint maxIndex = 0;
					
					for (i = 0;i < fileNames.Length; i++)
					{
						string fStr = Path.GetFileName(fileNames[i]);					
						
						// Every file name must start with five digits: a shorter name throws from
						// Substring, and a non-numeric prefix throws from Convert.ToUInt32. For
						// example, 00003_a and 00007_b give a next index of 8, and an empty folder
						// gives 1.
						fStr = fStr.Substring(0, 5);
						uint x = Convert.ToUInt32 (fStr);
						
						if (x > maxIndex)
							maxIndex = x;
					}
					jConsole.WriteLine ("next file index:" + (maxIndex + 1));
					Globals.fileIndex = maxIndex + 1;
					
					// Sorted then reversed, so the listing runs from the highest name down,
					// putting the highest numeric prefix first.
					Array.Sort(fileNames);			
					Array.Reverse(fileNames);
					
					file.Clear ();		
					
					for (i = 0;i < fileNames.Length; i++)
					{					
						fileLoadSave_TopLevel fdata;
						jConsole.WriteLine ("loading:" + fileNames[i]);
						string xmlText = File.ReadAllText (fileNames[i]);
						fdata = LoadSave.deSerializeXMLToLoadedData (xmlText);
						
						if (fdata != null)
						{
							fileData info = new fileData();
							info.fileName = fileNames[i];
							
							// The title and deletable flag come from the parsed content; the time
							// comes from the file system.
							info.deletableFlag = fdata.paletteData.deletableFlag;	
							info.lastWrite = FileAccess.getFileDateTime (fileNames[i]);
							jConsole.WriteLine("timeDate:" + info.lastWrite);
							info.title = fdata.Title;
							if (info.title == null) 
							{
								info.title = "(no name)";		
							}
							else 
							{		
								jConsole.WriteLine ("name:" + info.title);
							}
							
							file.Add(info);
							
							FileAccess.fileLoadComplete();
						}
						else
						{
							jConsole.WriteLine ("error. corrupt data");
						}
					}
				}
		}

	}
}
