/*
 * Runs the matrix editor through App's scripted touches and checks what it changes. App.Edit opens
 * the editor on a palette cell and App.Back leaves it. Most tests end with App.Save so that
 * App.Saved can return the stored cell. Notes, sizes, automation, instrument, effect, transpose
 * and the once-off flag are checked on the saved file. Pitch, timing and volume are checked on the
 * sound lines printed during the run.
 */
using System;
using System.Linq;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>The matrix editor's jobs, driven through the running program.</summary>
	public class EditorTests
	{
		[Fact]
		public void HoldOpensTheEditorSizedForTheRackAndBackLeavesIt()
		{
			// Opens the editor on a cell from each of three racks. The saved sizes give each
			// rack's grid: 16 by 12 for cell 1, 16 by 4 for cell 16 and 1 by 4 for cell 24.
			string output = App.Run(App.Edit(1), "show", App.Back, "show", App.Edit(16), App.Back, App.Edit(24), App.Back, App.Save());

			int editor = output.IndexOf("Button \"LOOPMODE\"");
			Assert.True(editor > 0 && output.IndexOf("Button \"INSTRUMENT\"") > editor);
			Assert.Contains("Button \"OPTIONS\"", output.Substring(editor));
			fileLoadSave_TopLevel saved = App.Saved();
			Assert.Equal(new uint[] { 16, 12 }, new[] { saved.matrixData[1].xs, saved.matrixData[1].ys });
			Assert.Equal(new uint[] { 16, 4 }, new[] { saved.matrixData[16].xs, saved.matrixData[16].ys });
			Assert.Equal(new uint[] { 1, 4 }, new[] { saved.matrixData[24].xs, saved.matrixData[24].ys });
		}

		[Fact]
		public void TapsSetAndClearNotesAndADragPaintsTheFirstCellsValue()
		{
			// Each row is saved as a bit mask of columns, with column x as bit 1 << x. The two
			// taps on grid cell (4, 7) set it and then clear it again.
			App.Run(App.Edit(0),
				App.Tap(App.Grid(0, 11)), App.Tap(App.Grid(4, 7)), App.Tap(App.Screen(147, 378)),
				"down 1 " + App.Grid(0, 5), "move 1 " + App.Grid(1, 5), "move 1 " + App.Grid(2, 5), "move 1 " + App.Grid(3, 5), "up 1",
				"down 1 " + App.Grid(1, 5), "move 1 " + App.Grid(2, 5), "up 1",
				App.Tap(App.Grid(4, 7)),
				App.Tap("843 340"),
				App.Back, App.Save());

			// Saving checks ActiveCount against the notes, so a file at all means it followed them.
			ushort[] rows = App.Saved().matrixData[0].matrix;
			Assert.Equal(1, rows[11]);
			// The right edge of the first column as drawn, past the 40-unit step from the grid's left.
			Assert.Equal(1, rows[9]);
			// The first drag sets columns 0 to 3 (1+2+4+8 = 15). The second drag starts on column
			// 1, which is set, so it clears columns 1 and 2 and leaves 1 | 8 = 9.
			Assert.Equal(1 | 8, rows[5]);
			// The rows hold 1 + 1 + 9 = 11 in total, so no other row has a note.
			Assert.Equal(0, rows.Sum(r => r) - 1 - 1 - 9);
		}

		[Fact]
		public void ModeButtonPlaysNotesInPlayEditAndSetsAutomationInFx()
		{
			// Each Mode press moves to the next mode. The tap at (1, 2) only plays a note, the tap
			// at (0, 5) sets column 0's automation to 5, and the tap at (1, 1) sets a note, as the
			// checks below confirm.
			string output = App.Run(App.Load(), App.Edit(0),
				App.Mode, App.Tap(App.Grid(1, 2)),
				App.Mode, App.Tap(App.Grid(0, 5)),
				App.Mode, App.Tap(App.Grid(1, 1)),
				App.Back, App.Save());

			// Row 2 of 12 is 10 rows from the bottom: 1000 cents; automation 0 picks the last sample.
			Assert.Single(App.Sounds(output), s => s.File == "data/samples/synth1/11.wav" && s.Rate == 1.782f);
			fileLoadSave_Matrix cell = App.Saved().matrixData[0];
			Assert.Equal(0, cell.matrix[2]);
			Assert.Equal(2, cell.matrix[1]);
			Assert.Equal(5u, cell.automationData[0]);
		}

		[Fact]
		public void OnceMatrixPlaysOneLoopAndStops()
		{
			string output = App.Run(App.Load(), App.Edit(0), App.Loop, App.Tap(App.SmallCell), "wait 4500", App.Back, App.Save());

			Assert.True(App.Saved().matrixData[0].onceOffFlag);
			var notes = App.Sounds(output, "synth1");
			// The once-off cell plays one 16-step loop at 120 BPM with a note every other step.
			// That is 8 notes with 7 gaps of 250 ms, so 1750 ms from the first note to the last.
			Assert.Equal(8, notes.Count);
			Assert.InRange(notes.Last().Ms - notes.First().Ms, 1700, 1800);
		}

		[Fact]
		public void VoiceListSetsTheInstrumentAndClosesOnVoiceOrAnOutsideTouch()
		{
			// The tap on a row picks instrument 1 and leaves the list open, and the next Voice
			// press closes it. After the list is opened again, a touch outside closes it.
			string output = App.Run(App.Load(), App.Edit(0),
				App.Voice, "show", App.Tap("200 185"), App.Voice, "show",
				App.Voice, App.Tap("700 300"), "show",
				App.Back, App.Save());

			string[] shows = output.Split(" show\n");
			Assert.Contains("ListPanel \"INST1\"", shows[1]);
			Assert.DoesNotContain("INST1", shows[2]);
			Assert.DoesNotContain("INST1", shows[3]);
			fileLoadSave_Matrix cell = App.Saved().matrixData[0];
			Assert.Equal(1, cell.instrument);
			Assert.Equal(1028, cell.matrix[6]);
		}

		[Fact]
		public void EchoListSetsTheEffectAndNotesRepeatAtItsDelayFading()
		{
			// After these presses the effects list is the one shown and the voice list is gone.
			// The tap at 150 152 picks effect 1, and the tap outside closes the list before the
			// cell plays.
			string output = App.Run(App.Load(), App.Edit(0),
				App.Voice, App.Echo, App.Echo, "show", App.Tap("150 152"), App.Tap("700 300"),
				App.Tap(App.SmallCell), "wait 1000", App.Back, App.Save());

			string shown = output.Split(" show\n")[1];
			Assert.Contains("ListPanel \"EFFECTS\"", shown);
			Assert.DoesNotContain("INST1", shown);
			Assert.Equal(1, App.Saved().matrixData[0].FXType);
			// "Delay 3/4": three sixteenths at 120 BPM, 375 ms; each repeat quieter.
			var notes = App.Sounds(output, "synth1");
			Assert.Equal(1f, notes[0].Volume);
			var repeats = notes.Where(n => n.Rate == notes[0].Rate).Skip(1).Take(2).ToList();
			Assert.InRange(repeats[0].Ms - notes[0].Ms, 360, 400);
			Assert.InRange(repeats[1].Ms - repeats[0].Ms, 360, 400);
			// Each repeat has the same rate as the first note and a lower volume: 1, then 0.25,
			// then 0.05.
			Assert.Equal(new[] { 0.25f, 0.05f }, repeats.Select(n => n.Volume));
		}

		[Fact]
		public void PitchSliderDragSetsTransposeAndMovesThePitch()
		{
			// The upward drag on the pitch slider ends with a transpose of 5.
			string output = App.Run(App.Load(), App.Edit(0),
				"down 1 " + App.Screen(800, 59), "move 1 " + App.Screen(800, 50), "move 1 " + App.Screen(800, 38), "up 1",
				App.Tap(App.SmallCell), "wait 300", App.Back, App.Save());

			Assert.Equal(5, App.Saved().matrixData[0].transpose);
			// The first note is 8 rows from the bottom: 800 + 500 cents.
			Assert.Equal(2.119f, App.Sounds(output, "synth1")[0].Rate);
		}

		[Fact]
		public void SmallPaletteCellStartsAndStopsThisMatrixAndAHoldTogglesSolo()
		{
			string output = App.Run(App.Load(), App.Tap(App.Cell(16)), App.Edit(0),
				App.Tap(App.SmallCell), "wait 1000", App.Hold(App.SmallCell), "show", "wait 1000",
				App.Tap(App.SmallCell), "show", "wait 3000", "show");

			var marks = App.Marks(output);
			var synth = App.Sounds(output, "synth1");
			var drums = App.Sounds(output, "drums1");
			Assert.NotEmpty(synth.Where(s => s.Ms < marks[0]));
			// Before the solo hold the drums of cell 16 play at full volume. From the hold until
			// the third mark they still sound, but at volume 0, while cell 0's synth stays at 1.
			Assert.All(drums.Where(s => s.Ms < marks[0] - 600), s => Assert.Equal(1f, s.Volume));
			Assert.All(drums.Where(s => s.Ms > marks[0] && s.Ms < marks[2]), s => Assert.Equal(0f, s.Volume));
			Assert.NotEmpty(drums.Where(s => s.Ms > marks[0]));
			Assert.All(synth.Where(s => s.Ms > marks[0]), s => Assert.Equal(1f, s.Volume));
			// The stop waits for the loop's end, at most two seconds.
			Assert.Empty(synth.Where(s => s.Ms > marks[1] + 2000));
		}
	}
}
