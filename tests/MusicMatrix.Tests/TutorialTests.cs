/*
 * Drives the running program through scripted taps, waits and screen dumps, then reads back the
 * sounds played with their time, rate, pan and volume. App.Marks positions split that sound log,
 * so tests compare playback before and after the tutorial is picked or ends. They also check that
 * a temp sketch is written and that the editor and sketch playback return.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>Replaying the shipped tutorial through the running program, over the shipped sketch.</summary>
	public class TutorialTests
	{
		/// <summary>
		/// Opens the menu, taps 60,410, waits and taps the first row, the steps that pick the
		/// tutorial before Ok or Cancel.
		/// </summary>
		private static readonly string pick = App.Menu + "\n" + App.Tap("60 410") + "\nwait 300\n" + App.Tap(App.Row(0));

		[Fact]
		public void TutorialReplaysToItsEndAndTheSketchBeforeItComesBack()
		{
			// Plays cell 16 of the loaded sketch and then starts the tutorial. After 19 s the
			// replay should be over, and a tap on cell 0 checks the sketch plays again.
			string output = App.Run(App.Load(), App.Tap(App.Cell(16)), "wait 500", pick, App.Ok, "show", "wait 19000", "show",
				App.Tap(App.Cell(0)), "wait 1000");

			var marks = App.Marks(output);
			Assert.NotEmpty(App.Sounds(output, "drums1").Where(s => s.Ms < marks[0]));
			Assert.Empty(App.Sounds(output, "drums1").Where(s => s.Ms > marks[0] + 300));
			Assert.Equal("tempfile", LoadSave.deSerializeXMLToLoadedData(File.ReadAllText("/Documents/temp.xml")).Title);
			// The tutorial's notes (its echoes are panned): Saw Lead (-12) transposed +5, at 130 BPM
			// (four steps, 462 ms) sliding to 160 (375 ms), then turned down.
			var notes = App.Sounds(output, "synth2").Where(s => s.Pan == 0).ToList();
			Assert.Equal(new[] { 0.891f, 1f, 0.891f, 1.122f }, notes.Take(4).Select(s => s.Rate));
			Assert.InRange(notes[1].Ms - notes[0].Ms, 445, 478);
			Assert.InRange(notes[notes.Count - 1].Ms - notes[notes.Count - 2].Ms, 360, 390);
			Assert.InRange(notes[notes.Count - 1].Volume, 0.4f, 0.7f);
			// Only the last dump is searched, so the check sees the screen after the replay.
			string palette = output.Substring(output.LastIndexOf(" show"));
			Assert.Contains("Button \"OPTIONS\"", palette);
			var after = App.Sounds(output, "synth1").Where(s => s.Ms > marks[1]).ToList();
			// Cell 0 plays the same first rate the other test expects once the replay is cut
			// short.
			Assert.Equal(1.587f, after[0].Rate);
			Assert.InRange(after[1].Ms - after[0].Ms, 235, 265);
		}

		[Fact]
		public void CancelStartsNothingAndATouchCutsTheReplayShortFromTheEditor()
		{
			string output = App.Run(App.Load(), pick, App.Cancel, "wait 1500", "show", App.Tap("900 300"),
				pick, App.Ok, "wait 4000", "show", App.Tap("500 300"), "wait 3000", "show", App.Tap(App.Cell(0)), "wait 600");

			// Each piece after the first follows one show: shows[1] after Cancel, shows[2] during
			// the replay, shows[3] after the tap.
			string[] shows = output.Split(" show\n");
			var marks = App.Marks(output);
			Assert.DoesNotContain("LOOPMODE", shows[1]);
			Assert.Empty(App.Sounds(output).Where(s => s.Ms < marks[0]));
			Assert.Contains("LOOPMODE", shows[2]);
			Assert.Contains("Button \"OPTIONS\"", shows[3]);
			Assert.Equal(1.587f, App.Sounds(output, "synth1").First(s => s.Ms > marks[2]).Rate);
		}
	}
}
