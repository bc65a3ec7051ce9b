/*
 * Checks the context menu's copy and paste rules directly on Session's shared state, with no
 * scripted run. WithNote puts one note and one automation value into a cell. Press builds the menu
 * for a cell and fires its handler for a row, as a tap would. In these tests row "1" copies and
 * row "2" pastes. Each test begins with Session.Reset because every test in the process shares the
 * same cell list.
 */
using Sce.PlayStation.HighLevel.UI;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>The clipboard and paste rules, run on the program's own classes in this process.</summary>
	public class ContextMenuRuleTests
	{
		/// <summary>
		/// Sets a 16 by 12 grid and an ActiveCount of 1, so the count agrees with the single note
		/// that is set.
		/// </summary>
		private static MatrixInfo WithNote(int n, int x, int y, uint automation)
		{
			MatrixInfo mi = Session.Play.dataToSave.livePlay.livePlayCellList[n];
			mi.xs = 16;
			mi.ys = 12;
			mi.matrixArray[x][y].status = 1;
			mi.automationData[x] = automation;
			mi.ActiveCount = 1;
			return mi;
		}

		private static void Press(int cell, string row)
		{
			// The menu has to exist before the static handler runs, because the handler acts on
			// the cell passed here.
			new ContextMenu(ref Session.Play.UIScene, "Menu", "CONTEXT1", new UIColor(1, 0, 0, 1), 0, 0, 140, 544, 589, 0, 100, 544, cell, 1);
			ContextMenu.buttonHit_EventHandler(new Button { Name = row }, null);
		}

		[Fact]
		public void PasteGoesOnlyToTheSameRackAtOnceOntoAnEmptyCellAndAsksBeforeOverwritingNotes()
		{
			Session.Reset();
			var cells = Session.Play.dataToSave.livePlay.livePlayCellList;
			WithNote(0, 3, 4, 7);
			WithNote(8, 5, 5, 0);
			Press(0, "1");

			// Cell 16 is in another rack from the copied cell 0, so the paste is refused and the
			// cell stays empty.
			Press(16, "2");
			Assert.Equal(0u, cells[16].ActiveCount);
			Press(1, "2");
			Assert.Equal(1, cells[1].matrixArray[3][4].status);
			Assert.Equal(1u, cells[1].number);
			Assert.DoesNotContain("dialog", Session.Printed());

			// Cell 8 already holds a note, so the paste only raises the overwrite dialog and
			// leaves the cell as it was.
			Press(8, "2");
			Assert.Contains("dialog \"Paste Matrix\" \"Overwrite matrix data?\"", Session.Printed());
			Assert.Equal(0, cells[8].matrixArray[3][4].status);
			Assert.Equal(1, cells[8].matrixArray[5][5].status);
			// Clears the flag the dialog left set, so the next test in this process does not start
			// with a message box open.
			Globals.messageBox = false;
		}

		[Fact]
		public void TheClipboardKeepsPatternAndAutomationAndAPasteKeepsTheCellsNumberAndID()
		{
			Session.Reset();
			var cells = Session.Play.dataToSave.livePlay.livePlayCellList;
			MatrixInfo source = WithNote(0, 3, 4, 7);
			fileLoadSave_Matrix clip = LoadSave.copyMatrix(source);
			source.clearArray();

			Assert.False(LoadSave.pasteMatrix2(cells[5], clip));
			Assert.Equal(1, cells[5].matrixArray[3][4].status);
			Assert.Equal(7u, cells[5].automationData[3]);
			Assert.Equal(1u, cells[5].ActiveCount);
			Assert.Equal(new object[] { 5u, "ID_5" }, new object[] { cells[5].number, cells[5].ID });
		}
	}
}
