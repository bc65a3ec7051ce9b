/*
 * Moves songs between disk XML and the in-memory LivePlay model. Saving runs createSaveData, which
 * packs each MatrixInfo with copyMatrix (one ushort bitmask per grid row) and serializes the
 * fileLoadSave_* classes to XML. Loading runs the reverse path: unpackData reads and deserializes
 * the file, builds a fresh 16 by 12 grid with initMatrixList, then unpacks each saved matrix into
 * it with pasteMatrix, which validates ranges first and reports errors in a message box. Both XML
 * readers prohibit DTDs and set no resolver.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;


namespace MusicMatrix
{
	[Serializable]
	public class fileLoadSave_TopLevelInstrument
	{
		public string ID;
		public string Version;
		public string Author;
		public List<fileLoadSave_Instrument> instrumentData;
		public string instrumentRootFolder;
	}

	[Serializable]
	public class fileLoadSave_Instrument
	{
		public string InstrumentFolder;
		public int transpose;
		public int rack;
		public string name;
		public float r,g,b;
	}

	[Serializable]
	public class fileLoadSave_TopLevel
	{
		public string ID;
		public string Version;
		public string Author;
		public string Title;
		public List<fileLoadSave_Matrix> matrixData;
		public fileLoadSave_Palette paletteData;
	}

	[Serializable]
	public class fileLoadSave_Matrix
	{
		public ushort[] matrix;
		public uint[] automationData;
		public int instrument;
		public int rack;
		public int FXType;
		public int transpose;
		public float volume;
		public bool onceOffFlag;
		public uint number;
		public String ID;
		public uint xs, ys;
		public int icon;
	}

	[Serializable]
	public class fileLoadSave_Palette
	{
		public int BPM;
		public bool deletableFlag;
	}


	public static class LoadSave
	{
		// if no data present... create generic non-empty save anyway..
		public static void initMatrixList(LivePlay lp, uint xS, uint yS)
		{
			uint numberOfMatrices = lp.numberOfMatrices;
			for(int j=0;j<numberOfMatrices;j++)
			{
				MatrixInfo cell = new MatrixInfo();
				lp.livePlayCellList[j] = cell;
				cell.matrixArray = new MatrixCell[xS][];
				cell.instrument = 0;	
				cell.automationData = new System.Collections.Generic.List<uint>();

				if (j < 16)
				{
					cell.rack = Globals.insSynthIndex;
				}
				else if (j < 24)
				{
					cell.rack = Globals.insDrumsIndex;
				}
				else
				{
					cell.rack = Globals.insBreakBeatIndex;
				}

				for(int x=0;x<xS;x++)
				{
					// One zero per column; pasteMatrix later overwrites these entries by index, so
					// this loop is what gives them their size.
					cell.automationData.Add(0);
					cell.matrixArray[x] = new MatrixCell[yS];	// add columns
					for(int y=0;y<yS;y++)
					{
						cell.matrixArray[x][y] = new MatrixCell();
						cell.matrixArray[x][y].status = 0;
					}
				}
			}
		}

		public static void reset(LivePlay lp)
		{
			lp.startTimeMS = 0.0f;	// countin
			// Records the current tempo as the last one seen and starts with empty playing and
			// resume lists.
			lp.lastBPM = lp.BPM;

			lp.matrixPlayingList = new List<MatrixInfo>();
			lp.resumePlayingList = new List<MatrixInfo>();
		}


		/// <summary>
		/// Returns null with errorFlag set if the file is missing or not valid XML. If a saved
		/// matrix fails validation, loading stops at it, but the partly filled LivePlay is still
		/// returned with errorFlag set to true.
		/// </summary>
		public static LivePlay unpackData(ref bool errorFlag, string fileName)
		{
			fileLoadSave_TopLevel ld;

			string fileString;
			bool existsFlag = File.Exists(fileName);
			if (existsFlag == false)
			{
				errorFlag = true;
				return null;
			}

			fileString = File.ReadAllText(fileName);

			ld = deSerializeXMLToLoadedData(fileString);

			if (ld == null)
			{
				errorFlag = true;

				messageBox mb = new messageBox();
				mb.create("File Error","Invalid file",MessageDialogStyle.Ok,"ERROR");
				jConsole.WriteLine("invalid XML file");
				return null;
			}


			jConsole.WriteLine("title:"+ld.Title);
			LivePlay lp = new LivePlay();
			// 16 by 12 matches the xs and ys limits that pasteMatrix enforces.
			initMatrixList(lp,16,12);

			lp.BPM = ld.paletteData.BPM;
			lp.deletableFlag = ld.paletteData.deletableFlag;

			// Saved matrices past the cell list are not loaded.
			for(int i=0;i<ld.matrixData.Count && i<lp.livePlayCellList.Count;i++)
			{
				MatrixInfo m = lp.livePlayCellList[i];

				fileLoadSave_Matrix lsm = ld.matrixData[i];

				errorFlag = pasteMatrix(m,lsm);
				if (errorFlag)
				{
					break;
				}
			}

			reset(lp);

			return lp;
		}

		/// <summary>
		/// Same result as pasteMatrix, but on success the target keeps its own number and ID. On
		/// error they stay as pasteMatrix set them from matrixData.
		/// </summary>
		public static bool pasteMatrix2(MatrixInfo mi, fileLoadSave_Matrix matrixData)
		{
			// save the previous state
			String IDOld;
			uint numberOld = mi.number;

			IDOld = mi.ID;

			bool errorFlag = pasteMatrix(mi,matrixData);
			if (errorFlag==false)
			{
				// on success - keep the matrix's own number and ID
				mi.number = numberOld;
				mi.ID = IDOld;
			}
			return errorFlag;

		}

		/// <summary>
		/// Returns true on error. Header fields are copied before validation, so a failed paste
		/// still leaves mi holding the new settings, with ActiveCount at 0 and the grid untouched.
		/// </summary>
		public static bool pasteMatrix(MatrixInfo mi, fileLoadSave_Matrix matrixData)
		{
			mi.instrument = matrixData.instrument;
			mi.rack = matrixData.rack;
			mi.FXType = matrixData.FXType;
			mi.transpose = matrixData.transpose;
			mi.onceOffFlag = matrixData.onceOffFlag;
			mi.number = matrixData.number;
			mi.ID = matrixData.ID;
			mi.xs = matrixData.xs;
			mi.ys = matrixData.ys;
			mi.icon = matrixData.icon;
			mi.volume = matrixData.volume;
			mi.ActiveCount=0;
			mi.stopFlag = true;
			mi.playStatus = false;


			// detect PC errors
			String errorString = "";
			if (mi.ys>12)
			{
				errorString = "Error: ys out of range ("+mi.ys+")";
			}
			else if (mi.xs > 16)
			{
				errorString = "Error: xs out of range ("+mi.xs+")";
			}
			else if (mi.xs > (matrixData.automationData?.Length ?? 0))
			{
				errorString = "Error: automation data size< matrix X ("+(matrixData.automationData?.Length ?? 0)+" < "+mi.xs+")";
			}
			else if (mi.ys > (matrixData.matrix?.Length ?? 0))
			{
				errorString = "Error: matrix data size< matrix Y ("+(matrixData.matrix?.Length ?? 0)+" < "+mi.ys+")";
			}
			else if (mi.transpose < -24 || mi.transpose> 24)
			{
				errorString = "Error: transpose out of range ("+mi.transpose+")";
			}
			else if (mi.rack < 0 || mi.rack >  2)
			{
				errorString = "Error: rack out of range ("+mi.rack+")";
			}
			else if (mi.instrument < 0 || mi.instrument >=  Globals.playInfo.player.rackBankInfoList[mi.rack].instrumentBankInfoList.Count)
			{
				errorString = "Error: Instrument out of range ("+mi.instrument+")";
			}
			else if (mi.icon < 0 || mi.icon >  iconBank.iconSpriteList.Length)
			{
				errorString = "Error: Icon out of range ("+mi.icon+")";
			}

			if (errorString != "")
			{
				messageBox mb = new messageBox();
				mb.create("File Error",errorString,MessageDialogStyle.Ok,"ERROR");
				return true;
			}


			// must set automation range
			// null points to a add Single etc
			// we are directly accessing the data

			for(int i=0;i<mi.xs;i++)
			{
				mi.automationData[i] = matrixData.automationData[i];
			}


			for(int y=0;y<mi.ys;y++)
			{
				ushort d;
				// Each row is a bitmask with bit x for column x. For example, d = 0x0005 with xs =
				// 4 sets columns 0 and 2, and ActiveCount goes up by 2.
				d = matrixData.matrix[y];

				for(int x=0;x<mi.xs;x++)
				{
					int m = (d >> x) & 0x0001;
					if (m != 0)
					{
						mi.ActiveCount++;
					}
					mi.matrixArray[x][y].status = m;
				}
			}
			return false;
		}



		/// <summary>
		/// Returns false without writing a file if any matrix fails copyMatrix. Otherwise it
		/// overwrites fileName with the whole XML document.
		/// </summary>
		public static bool createSaveData(string title,LivePlay lp,string fileName)
		{
			fileLoadSave_TopLevel sd = new fileLoadSave_TopLevel();
			sd.matrixData = new List<fileLoadSave_Matrix>();
			sd.paletteData = new fileLoadSave_Palette();

			sd.ID = "OnSK01";
			sd.Version = "0.9.0";
			sd.Author = "Sam Writer";
			if (title == "")
			{
				title = "(no name)";
			}
			sd.Title = title;


			sd.paletteData.BPM = lp.BPM;
			sd.paletteData.deletableFlag = true;

			for(int i=0;i<lp.livePlayCellList.Count;i++)
			{
				MatrixInfo cell = lp.livePlayCellList[i];

				fileLoadSave_Matrix m;
				m = copyMatrix(cell);
				if (m == null)	// error copy
				{
					jConsole.WriteLine("ERROR in matrix save");
					return false;
				}
				sd.matrixData.Add(m);
			}

			String serializedString = serializeToXML(sd);

			File.WriteAllText(fileName,serializedString);
			return true;
		}


		/// <summary>
		/// Packs the grid back into per-row bitmasks, the inverse of pasteMatrix. Returns null when
		/// the set cells don't match ActiveCount.
		/// </summary>
		public static fileLoadSave_Matrix copyMatrix(MatrixInfo mi)
		{
			fileLoadSave_Matrix m = new fileLoadSave_Matrix();
			m.matrix = new ushort[mi.ys];
			m.automationData = new uint[mi.xs];

			m.rack = mi.rack;
			m.instrument = mi.instrument;
			m.FXType = mi.FXType;
			m.transpose = mi.transpose;
			m.onceOffFlag = mi.onceOffFlag;
			m.number= mi.number;
			m.ID= mi.ID;
			m.xs= mi.xs;
			m.ys= mi.ys;
			m.icon = mi.icon;
			m.volume = mi.volume;

			// Counts down once for each set cell. For example, ActiveCount 3 with three set cells
			// ends at 0, while any other total means the count and grid disagree.
			uint cnt = mi.ActiveCount;
			for(int i=0;i<mi.xs;i++)
			{
				m.automationData[i] = mi.automationData[i];
			}



			for(int y=0;y<mi.ys;y++)
			{
				ushort d=0;
				for(int x=0;x<mi.xs;x++)
				{
					if (mi.matrixArray[x][y].status != 0 )
					{
						cnt--;
						d |= (ushort)(1 << x);
					}
				}
				m.matrix[y] =d;
			}
			if (cnt !=0)
			{
				jConsole.WriteLine("createSaveData: Validate Error. diff:"+cnt);
				return null;
			}
			return m;
		}


		public static string serializeToXML(fileLoadSave_TopLevelInstrument data)
		{
			XmlSerializer xmlser = new XmlSerializer(typeof(fileLoadSave_TopLevelInstrument));
			StringBuilder sb = new StringBuilder();
			StringWriter stwriter = new StringWriter(sb);
			xmlser.Serialize(stwriter, data);
			return sb.ToString();
		}

		public static string serializeToXML(fileLoadSave_TopLevel data)
		{
			XmlSerializer xmlser = new XmlSerializer(typeof(fileLoadSave_TopLevel));
			StringBuilder sb = new StringBuilder();
			StringWriter stwriter = new StringWriter(sb);
			xmlser.Serialize(stwriter, data);
			return sb.ToString();
		}



		/// <summary>
		/// Any parse or type error is caught and logged, and null is returned. unpackData treats
		/// that null as an invalid file.
		/// </summary>
		public static fileLoadSave_TopLevel deSerializeXMLToLoadedData(string xml)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(fileLoadSave_TopLevel));
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				return (fileLoadSave_TopLevel)serializer.Deserialize(XmlReader.Create(new StringReader(xml), settings));
			}
			catch (Exception e)
			{
				jConsole.WriteLine("SW Catch:"+e.Message);
				return null;
			}
		}

		/// <summary>
		/// Unlike the song loader, this catches nothing, so malformed XML throws to the caller.
		/// </summary>
		public static fileLoadSave_TopLevelInstrument deSerializeXMLToInstrumentBank(string xml)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(fileLoadSave_TopLevelInstrument));
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			return (fileLoadSave_TopLevelInstrument)serializer.Deserialize(XmlReader.Create(new StringReader(xml), settings));
		}

	}
}
