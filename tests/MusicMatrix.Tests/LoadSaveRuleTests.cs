/*
 * Checks LoadSave and FileAccess directly on Session's state and on real files under
 * /Documents/UserData. It covers a full save and load, the range checks that refuse a matrix with
 * a File Error dialog, the refusal of invalid XML, a cell whose ActiveCount disagrees with its
 * notes, and the order and numbering of the sketch list. Sketch resets the session, clears App's
 * files and gives every cell a 16 by 12 size before each test.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>LoadSave's rules and the sketch list, run on the program's own classes in this process.</summary>
	public class LoadSaveRuleTests
	{
		/// <summary>
		/// Every test in this class writes this one file again.
		/// </summary>
		private const string file = "/Documents/UserData/00009_rules.xml";

		private static LivePlay Sketch()
		{
			Session.Reset();
			App.Clear();
			Directory.CreateDirectory("/Documents/UserData");
			LivePlay lp = Session.Play.dataToSave.livePlay;
			foreach (MatrixInfo mi in lp.livePlayCellList)
			{
				// These sizes put the <xs>16</xs> and <ys>12</ys> into the file that the
				// range-check test searches for and replaces.
				mi.xs = 16;
				mi.ys = 12;
			}
			return lp;
		}

		[Fact]
		public void ASavedSketchLoadsBackTheSame()
		{
			LivePlay lp = Sketch();
			lp.BPM = 97;
			MatrixInfo mi = lp.livePlayCellList[3];
			mi.matrixArray[15][11].status = 1;
			mi.matrixArray[0][0].status = 1;
			// ActiveCount has to equal the number of notes set, two here, or the save is refused.
			mi.ActiveCount = 2;
			mi.automationData[15] = 6;
			mi.instrument = 2;
			mi.FXType = 4;
			mi.transpose = -24;
			mi.volume = 0.25f;
			mi.icon = 4;
			mi.onceOffFlag = true;
			Assert.True(LoadSave.createSaveData("rules", lp, file));

			bool error = false;
			LivePlay back = LoadSave.unpackData(ref error, file);
			Assert.False(error);
			Assert.Equal(97, back.BPM);
			MatrixInfo got = back.livePlayCellList[3];
			// All fields are compared as one array, so a failure shows every field at once. Number
			// 3 and ID_3 come from Session.Reset's numbering and survive the round trip.
			Assert.Equal(new object[] { 1, 1, 0, 2u, 6u, 2, 4, -24, 0.25f, 4, true, 3u, "ID_3" },
				new object[] { got.matrixArray[15][11].status, got.matrixArray[0][0].status, got.matrixArray[1][0].status, got.ActiveCount,
					got.automationData[15], got.instrument, got.FXType, got.transpose, got.volume, got.icon, got.onceOffFlag, got.number, got.ID });
		}

		[Theory]
		[InlineData("<ys>12</ys>", "<ys>13</ys>", "Error: ys out of range (13)")]
		[InlineData("<xs>16</xs>", "<xs>17</xs>", "Error: xs out of range (17)")]
		[InlineData("<transpose>0</transpose>", "<transpose>25</transpose>", "Error: transpose out of range (25)")]
		[InlineData("<rack>0</rack>", "<rack>3</rack>", "Error: rack out of range (3)")]
		[InlineData("<instrument>0</instrument>", "<instrument>3</instrument>", "Error: Instrument out of range (3)")]
		[InlineData("<icon>0</icon>", "<icon>5</icon>", "Error: Icon out of range (5)")]
		public void AMatrixFailingACheckIsRefusedWithAFileErrorDialog(string field, string bad, string message)
		{
			LivePlay lp = Sketch();
			LoadSave.createSaveData("rules", lp, file);
			// Only the first match is replaced, so just the first matrix in the file gets the
			// value that is out of range.
			File.WriteAllText(file, new System.Text.RegularExpressions.Regex(field).Replace(File.ReadAllText(file), bad, 1));
			// Empties the printed text, so the dialog checked below can only come from this load.
			Session.Printed();

			bool error = false;
			LoadSave.unpackData(ref error, file);
			Assert.True(error);
			Assert.Contains("dialog \"File Error\" \"" + message + "\"", Session.Printed());
			Globals.messageBox = false;
		}

		[Fact]
		public void AMatrixWhoseSizeOutgrowsItsAutomationInTheFileIsRefused()
		{
			MatrixInfo mi = Sketch().livePlayCellList[0];
			// With xs = 2 the cell needs two automation values, but only one is given. pasteMatrix
			// returns true for this failure and prints the size error.
			Assert.True(LoadSave.pasteMatrix(mi, new fileLoadSave_Matrix { xs = 2, ys = 1, automationData = new uint[1], matrix = new ushort[1] }));
			Assert.Contains("Error: automation data size", Session.Printed());
			Globals.messageBox = false;
		}

		[Fact]
		public void AnInstrumentInARackThatIsNotThereFailsTheInstrumentLoad()
		{
			// Builds a copy of the application folder in temp. Its preset file moves Break 3 into
			// rack 3, and its samples link back to the repository. The finally block points
			// /Application back at the repository for the other tests.
			string root = Path.Combine(Path.GetTempPath(), "musicmatrix-app");
			Directory.CreateDirectory(root + "/data");
			if (!Directory.Exists(root + "/data/samples")) Directory.CreateSymbolicLink(root + "/data/samples", App.Repo + "/src/data/samples");
			File.WriteAllText(root + "/data/preset_instruments.xml", File.ReadAllText(App.Repo + "/src/data/preset_instruments.xml").Replace("<rack>2</rack><name>Break 3", "<rack>3</rack><name>Break 3"));
			App.Link("/Application", root);
			try
			{
				Assert.False(FileAccess.loadInstrumentData(new System.Collections.Generic.List<RackBankInfoList>()));
			}
			finally
			{
				App.Link("/Application", App.Repo + "/src");
			}
		}

		[Fact]
		public void AFileThatIsNotValidXmlIsRefused()
		{
			Sketch();
			// The tags are never closed, so the text cannot be parsed as XML.
			File.WriteAllText(file, "<fileLoadSave_TopLevel><matrixData>");
			bool error = false;
			Assert.Null(LoadSave.unpackData(ref error, file));
			Assert.True(error);
			Assert.Contains("dialog \"File Error\" \"Invalid file\"", Session.Printed());
			Globals.messageBox = false;
		}

		[Fact]
		public void ACellWhoseActiveCountIsOffIsNotCopiedAndNothingIsSaved()
		{
			LivePlay lp = Sketch();
			// A note is set while ActiveCount stays 0. copyMatrix therefore returns null, and
			// createSaveData writes no file.
			lp.livePlayCellList[7].matrixArray[2][2].status = 1;
			Assert.Null(LoadSave.copyMatrix(lp.livePlayCellList[7]));
			Assert.False(LoadSave.createSaveData("rules", lp, file));
			Assert.False(File.Exists(file));
		}

		[Fact]
		public void TheSketchListIsNewestNumberFirstSkipsBrokenFilesAndNumbersTheNextSave()
		{
			LivePlay lp = Sketch();
			LoadSave.createSaveData("four", lp, "/Documents/UserData/00004_x.xml");
			LoadSave.createSaveData("two", lp, "/Documents/UserData/00002_x.xml");
			File.WriteAllText("/Documents/UserData/00006_broken.xml", "not a sketch");

			// Files are listed by number from highest: 00004 "four", then 00002 "two", then Demo.
			// The broken 00006 is left out of the list but still counts, so the next number is 6 +
			// 1 = 7. Only Demo is not deletable.
			FileAccess.sketchFileInfo.init();
			Assert.Equal(new[] { "four", "two", "Demo" }, FileAccess.sketchFileInfo.file.Select(f => f.title));
			Assert.Equal(7u, Globals.fileIndex);
			Assert.Equal(new[] { true, true, false }, FileAccess.sketchFileInfo.file.Select(f => f.deletableFlag));
		}
	}
}
