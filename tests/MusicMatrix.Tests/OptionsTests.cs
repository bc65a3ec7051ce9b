/*
 * Drives the options menu through App's scripted run. It checks Load, Save, Delete, New and
 * Credits by the screens shown, the dialogs printed, the files left in /Documents/UserData and the
 * sounds played. The Load and Delete tests first write their own sketches with App.Sketch and then
 * run with App.Continue.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>The options menu's jobs, driven through the running program.</summary>
	public class OptionsTests
	{
		/// <summary>
		/// Taps on the menu's load, save, delete, clear and credits rows and one tap outside the
		/// menu, each followed by a 300 ms wait.
		/// </summary>
		private static readonly string load = App.Tap("60 45") + "\nwait 300", save = App.Tap("60 140") + "\nwait 300",
			delete = App.Tap("60 230") + "\nwait 300", clear = App.Tap("60 320") + "\nwait 300", credits = App.Tap("60 500") + "\nwait 300",
			outside = App.Tap("900 300") + "\nwait 300";

		[Fact]
		public void LoadListsSketchesNewestFirstLoadsOneAndAFailingFileKeepsTheCurrentSketch()
		{
			App.Clear();
			// Other is the demo with its title changed and its tempo set to 90 BPM. Bad has a
			// matrix in rack 7, which the load refuses.
			App.Sketch("00005_other.xml", "<Title>Demo</Title>", "<Title>Other</Title>", "<BPM>120</BPM>", "<BPM>90</BPM>");
			App.Sketch("00007_bad.xml", "<Title>Demo</Title>", "<Title>Bad</Title>", "<rack>2</rack><volume>1</volume><number>31</number>", "<rack>7</rack><volume>1</volume><number>31</number>");
			string output = App.Continue(App.Menu, load, "show", App.Tap(App.Row(1)), App.Ok,
				App.Tap(App.Cell(0)), "wait 1200", "show", App.Menu, load, App.Tap(App.Row(0)), App.Ok, "show", App.Ok, App.Tap(App.Cell(0)), "wait 1200");

			string list = output.Split(" show\n")[1];
			// The list puts the highest file number first: Bad (00007), then Other (00005), then
			// Demo.
			Assert.True(list.IndexOf("\\nBad\"") < list.IndexOf("\\nOther\"") && list.IndexOf("\\nOther\"") < list.IndexOf("\\nDemo\""));
			Assert.Contains("dialog \"File Error\" \"Error: rack out of range (7)\"", output);
			var marks = App.Marks(output);
			var synth = App.Sounds(output, "synth1");
			// Other's 90 BPM: a note every other step, 333 ms; the failed load stops playback, and
			// the cell tapped after it still plays Other's pattern at Other's tempo.
			Assert.All(synth.Skip(1).Zip(synth).Where(p => p.First.Ms < marks[1] || p.Second.Ms > marks[2]), p => Assert.InRange(p.First.Ms - p.Second.Ms, 318, 348));
			Assert.Empty(synth.Where(s => s.Ms > marks[2] - 300 && s.Ms < marks[2]));
			Assert.NotEmpty(synth.Where(s => s.Ms > marks[2]));
		}

		[Fact]
		public void SaveWritesANewNumberedFileRefusesLongNamesAndOverwritesKeepingTheTitle()
		{
			string output = App.Run(App.Save("mine"),
				App.Menu, save, App.Tap("400 130"), "type abcdefghijklmnopqrstu", "wait 200", App.Ok, "show",
				App.Tap("400 130"), "type", "wait 200", outside, outside,
				"down 1 " + App.Screen(789, 167), "move 1 " + App.Screen(789, 0), "up 1",
				App.Menu, save, App.Tap(App.Row(1)), App.Ok, App.Ok);

			Assert.Contains("dialog \"Error\" \"File name is too long:", output);
			Assert.Contains("EditableText \"\" \"Enter Filename\"", output.Split(" show\n")[1]);
			Assert.DoesNotContain("Name:Enter Filename", output);
			Assert.Contains("dialog \"Save\" \"Overwrite file?\"", output);
			string[] files = Directory.GetFiles("/Documents/UserData").OrderBy(f => f).ToArray();
			// Only two files remain, because the refused names saved nothing. The newer file's
			// name does not come from the title: it is 00002_Trellis_ followed by 17 digits.
			Assert.Equal(2, files.Length);
			Assert.Matches("^00002_Trellis_[0-9]{17}\\.xml$", Path.GetFileName(files[1]));
			fileLoadSave_TopLevel saved = App.Saved();
			Assert.Equal("mine", saved.Title);
			// The overwrite keeps the title "mine" but stores the current tempo, 200 BPM, set by
			// the slider drag to its top.
			Assert.Equal(200, saved.paletteData.BPM);
		}

		[Fact]
		public void DeleteListsOnlyDeletableSketchesAndOkDeletesTheFileAndItsRow()
		{
			App.Clear();
			App.Sketch("00002_a.xml", "<Title>Demo</Title>", "<Title>A</Title>", "false</deletableFlag>", "true</deletableFlag>");
			App.Sketch("00003_b.xml", "<Title>Demo</Title>", "<Title>B</Title>", "false</deletableFlag>", "true</deletableFlag>");
			// Newest first, B (00003) is row 0 and A is row 1. Cancel leaves A alone, and Ok on
			// row 1 deletes A's file and its row.
			string output = App.Continue(App.Menu, delete, "show", App.Tap(App.Row(1)), App.Cancel, App.Tap(App.Row(1)), App.Ok, "show");

			string[] shows = output.Split(" show\n");
			Assert.Contains("\\nB\"", shows[1]);
			Assert.Contains("\\nA\"", shows[1]);
			Assert.DoesNotContain("Demo", shows[1]);
			Assert.DoesNotContain("\\nA\"", shows[2]);
			Assert.Contains("\\nB\"", shows[2]);
			Assert.False(File.Exists("/Documents/UserData/00002_a.xml"));
			Assert.True(File.Exists("/Documents/UserData/00003_b.xml"));
		}

		[Fact]
		public void NewClearsEveryCellResetsTheTempoAndStopsPlayback()
		{
			string output = App.Run(App.Load(), App.Tap(App.Cell(0)), App.Tap(App.Cell(16)), "wait 500",
				App.Menu, clear, App.Cancel, "wait 500", "show", App.Menu, clear, App.Ok, "show", "wait 1000", App.Save());

			var marks = App.Marks(output);
			// Sounds just before the first show prove that Cancel left playback running. None
			// after the second show prove that Ok stopped it.
			Assert.NotEmpty(App.Sounds(output).Where(s => s.Ms > marks[0] - 400 && s.Ms < marks[0]));
			Assert.Empty(App.Sounds(output).Where(s => s.Ms > marks[1]));
			fileLoadSave_TopLevel saved = App.Saved();
			Assert.Equal(130, saved.paletteData.BPM);
			// Every cell is back to no notes, icon 0, instrument 0, effect 0, volume 1 and
			// once-off off.
			Assert.All(saved.matrixData, m => Assert.Equal(new object[] { 0, 0, 0, 0, 1f, false }, new object[] { m.matrix.Sum(r => r), m.icon, m.instrument, m.FXType, m.volume, m.onceOffFlag }));
		}

		[Fact]
		public void CreditsScrollPageByPageAndCloseAtTheEndOrOnATouch()
		{
			// The credits page at 5.5 s shows Additional Support, and 35 s later the credits have
			// closed. When reopened, one outside touch closes the credits and leaves OPTIONS1, and
			// a second closes the menu.
			string output = App.Run(App.Menu, credits, "show", "wait 5500", "show", "wait 35000", "show",
				credits, "wait 500", outside, "show", outside, "show");

			string[] shows = output.Split(" show\n");
			Assert.Contains("Programming:", shows[1]);
			Assert.Contains("Additional Support:", shows[2]);
			Assert.DoesNotContain("Credits:", shows[3]);
			Assert.DoesNotContain("Credits:", shows[4]);
			Assert.Contains("OPTIONS1", shows[4]);
			Assert.DoesNotContain("OPTIONS1", shows[5]);
		}
	}
}
