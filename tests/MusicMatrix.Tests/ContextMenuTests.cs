/*
 * Runs the program on the shipped demo sketch through App's scripted input and checks each context
 * menu row: Cut, Copy, Paste, Edit and the icon rows from NoIcon on. Results are read from the
 * sketch that App.Save writes. ShippedCell reads the expected patterns straight from the shipped
 * file.
 */
using System.Linq;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>The palette's context menu, driven through the running program on the shipped sketch.</summary>
	public class ContextMenuTests
	{
		/// <summary>
		/// Row indexes in the menu. The icon rows follow NoIcon, and the saved icon is the row
		/// minus NoIcon: NoIcon + 4 saves 4 and NoIcon + 1 saves 1, as the icon test checks.
		/// </summary>
		private const int Cut = 0, Copy = 1, Paste = 2, Edit = 3, NoIcon = 4;

		// A dialog taken while finger 1 still held the cell leaves the menu open; a hold on
		// another cell closes it.
		private static readonly string closeMenu = App.Hold(App.Cell(2), 200);

		[Fact]
		public void CutMovesThePatternToTheClipboardAndClearsTheCell()
		{
			fileLoadSave_Matrix before = ShippedCell(8);
			// Tapping cells 8 and 9 and then waiting lets the pasted cell play, which is what the
			// synth3 check below depends on.
			string output = App.Run(App.Load(), App.ContextMenu(8, Cut), App.ContextMenu(9, Paste),
				App.Tap(App.Cell(8)), App.Tap(App.Cell(9)), "wait 2000", App.Save());

			fileLoadSave_TopLevel saved = App.Saved();
			Assert.All(saved.matrixData[8].matrix, row => Assert.Equal(0, row));
			Assert.Equal(before.matrix, saved.matrixData[9].matrix);
			// The pasted cell keeps its own number, 9, not the number 8 of the cell that was cut.
			Assert.Equal(9u, saved.matrixData[9].number);
			Assert.NotEmpty(App.Sounds(output, "synth3"));
		}

		[Fact]
		public void CopyPutsThePatternOnTheClipboardAndKeepsTheCell()
		{
			fileLoadSave_Matrix before = ShippedCell(0);
			App.Run(App.Load(), App.ContextMenu(0, Copy), App.ContextMenu(1, Paste), App.Save());

			fileLoadSave_TopLevel saved = App.Saved();
			Assert.Equal(before.matrix, saved.matrixData[0].matrix);
			Assert.Equal(before.matrix, saved.matrixData[1].matrix);
			Assert.Equal("ID_1", saved.matrixData[1].ID);
		}

		[Fact]
		public void PasteOnlyOntoTheSameRackAndAsksBeforeOverwritingNotes()
		{
			fileLoadSave_Matrix drums = ShippedCell(16);
			// Each paste onto cell 8, which holds notes, raises an overwrite dialog that one of
			// the taps answers. closeMenu then holds another cell to close the menu that the
			// dialog left open.
			string output = App.Run(App.Load(), App.ContextMenu(0, Copy),
				App.ContextMenu(16, Paste),
				App.ContextMenu(8, Paste), App.Tap("580 410"), closeMenu,
				App.ContextMenu(8, Paste), App.Tap("380 410"), closeMenu, App.Save());

			Assert.Equal(2, output.Split("\"Overwrite matrix data?\"").Length - 1);
			fileLoadSave_TopLevel saved = App.Saved();
			// Cell 16 is in another rack, so the paste onto it is refused and its drum pattern
			// stays as shipped.
			Assert.Equal(drums.matrix, saved.matrixData[16].matrix);
			Assert.Equal(saved.matrixData[0].matrix, saved.matrixData[8].matrix);
			Assert.Equal(new object[] { 8u, "ID_8", 0 }, new object[] { saved.matrixData[8].number, saved.matrixData[8].ID, saved.matrixData[8].instrument });
		}

		[Fact]
		public void EditClosesTheMenuAndOpensTheEditorForThatCell()
		{
			string output = App.Run(App.Load(), App.ContextMenu(8, Edit), "wait 2500", "show");

			// Only the text after the last show is checked, so the button and the menu are judged
			// on the final screen alone.
			string shown = output.Substring(output.LastIndexOf(" show"));
			Assert.Contains("Button \"LOOPMODE\"", shown);
			Assert.DoesNotContain("CONTEXT1", shown);
			Assert.Empty(App.Sounds(output));
		}

		[Fact]
		public void IconRowsSetTheCellsIconWhichASavedSketchKeepsAndLoadsBack()
		{
			string output = App.Run(App.Load(), App.ContextMenu(1, NoIcon + 4, 300), App.ContextMenu(0, NoIcon), App.ContextMenu(2, NoIcon + 1),
				App.Save(), App.Load(), App.Save());

			Assert.DoesNotContain("File Error", output);
			Assert.Equal(new[] { 0, 4, 1 }, App.Saved().matrixData.Take(3).Select(m => m.icon));
		}

		private static fileLoadSave_Matrix ShippedCell(int n)
		{
			// Reads the demo file from the repository, so the expected values do not depend on
			// anything the run saves.
			return LoadSave.deSerializeXMLToLoadedData(System.IO.File.ReadAllText(App.Repo + "/src/data/UserData/00001_Demo.xml")).matrixData[n];
		}
	}
}
