/*
 * Plays the shipped demo sketch at 120 BPM through App's scripted run and checks the printed sound
 * lines. Pitch is read from the rate, timing from the milliseconds between notes, and volume from
 * the volume field. App.Marks gives times that the checks use to split the sounds into those
 * before and after the script's show steps.
 */
using System.Linq;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>Playback from the palette, driven through the running program (the shipped sketch at 120 BPM).</summary>
	public class PlaybackTests
	{
		// Cell 0 of the shipped sketch: one note every other step, rows 4, 6, 7 and 9 in turn.
		private static readonly float[] cycle = { 1.587f, 1.414f, 1.335f, 1.189f };

		[Fact]
		public void TapStartsAMatrixAtOnceOrAtTheLoopStartAndASecondTapStopsItAtTheLoopEnd()
		{
			// The tap at 821 70 starts nothing. The tap on cell 0 starts it at once, and cell 16,
			// tapped 700 ms later, waits for the loop start. A 16-step loop at 120 BPM is 16 × 125
			// ms = 2000 ms, so the drums begin about 2000 ms after the first synth note.
			string output = App.Run(App.Load(), App.Tap("821 70"), "wait 500", "show",
				App.Tap(App.Cell(0)), "wait 700", App.Tap(App.Cell(16)), "wait 2000", App.Tap(App.Cell(0)), "show", "wait 2500", "show");

			var marks = App.Marks(output);
			var synth = App.Sounds(output, "synth1");
			var drums = App.Sounds(output, "drums1");
			Assert.Empty(App.Sounds(output).Where(s => s.Ms < marks[0]));
			Assert.Equal(cycle, synth.Take(4).Select(s => s.Rate));
			Assert.All(synth.Skip(1).Zip(synth), p => Assert.InRange(p.First.Ms - p.Second.Ms, 235, 265));
			Assert.InRange(drums[0].Ms - synth[0].Ms, 1985, 2015);
			Assert.Equal("data/samples/drums1/0_kick.wav", drums[0].File);
			// The second tap on cell 0 lets the loop finish, so no synth note comes later than
			// 2000 ms after it, while the drums play on.
			Assert.Empty(synth.Where(s => s.Ms > marks[1] + 2000));
			Assert.NotEmpty(drums.Where(s => s.Ms > marks[1] + 2000));
		}

		[Fact]
		public void StopButtonStopsEveryMatrixAndPlayStartsThemAgain()
		{
			// The same button stops every matrix and then starts them again. After the restart,
			// synth1 and drums1 sound in the same millisecond.
			string output = App.Run(App.Load(), App.Tap(App.Cell(0)), App.Tap(App.Cell(16)), "wait 2500",
				"show", App.Tap("900 480"), "wait 1000", "show", App.Tap("900 480"), "wait 1000", "show");

			var marks = App.Marks(output);
			var sounds = App.Sounds(output);
			Assert.Empty(sounds.Where(s => s.Ms > marks[0] + 50 && s.Ms < marks[1]));
			long restart = sounds.First(s => s.Ms > marks[1]).Ms;
			Assert.Contains(sounds, s => s.Ms == restart && s.File.Contains("synth1"));
			Assert.Contains(sounds, s => s.Ms == restart && s.File.Contains("drums1"));
		}

		[Fact]
		public void TempoSliderSetsTheStepLengthWithoutTheLoopJumpingAndBreakbeatsFollow()
		{
			string output = App.Run(App.Load(), App.Tap(App.Cell(24)), App.Tap(App.Cell(0)), "wait 2100",
				"show", "down 1 " + App.Screen(789, 167), "move 1 " + App.Screen(789, 100), "move 1 " + App.Screen(789, 0), "up 1", "show", "wait 2100");

			var marks = App.Marks(output);
			var synth = App.Sounds(output, "synth1");
			var breaks = App.Sounds(output, "break1");
			// Every synth note keeps the four-note order across the tempo change, so the loop
			// position does not jump.
			for (int i = 0; i < synth.Count; i++)
			{
				Assert.Equal(cycle[i % 4], synth[i].Rate);
			}
			// 120 BPM: a note every 250 ms; 200 BPM, the slider's top: every 150 ms.
			Assert.All(synth.Where(s => s.Ms < marks[0]).Skip(1).Zip(synth), p => Assert.InRange(p.First.Ms - p.Second.Ms, 235, 265));
			var after = synth.Where(s => s.Ms > marks[1] + 200).ToList();
			Assert.All(after.Skip(1).Zip(after), p => Assert.InRange(p.First.Ms - p.Second.Ms, 135, 165));
			// The breakbeat rate follows the tempo in proportion: 1.2 at 120 BPM and 2 at 200 BPM.
			Assert.Equal(1.2f, breaks.First().Rate);
			Assert.Equal(2f, breaks.Last().Rate);
		}

		[Fact]
		public void VerticalDragOnACellWithNotesSetsItsVolumeFromTheFingersHeight()
		{
			string output = App.Run(App.Load(), App.Tap(App.Cell(0)), "wait 300",
				"down 1 " + App.Cell(0), "wait 150", "move 1 " + App.Screen(167, 30), "move 1 " + App.Screen(167, 100), "up 1", "show", "wait 1000",
				"down 1 " + App.Cell(0), "wait 150", "move 1 " + App.Screen(167, 30), "move 1 " + App.Screen(167, 115), "up 1", "show", "wait 1000");

			var marks = App.Marks(output);
			var synth = App.Sounds(output, "synth1");
			Assert.All(synth.Where(s => s.Ms < marks[0] - 150), s => Assert.Equal(1f, s.Volume));
			// The top of the cell is 1, its bottom 0: 100 of 120 layout units down (the touch point
			// is 2 lower) gives 0.158; 117 down gives 0.025, which snaps to 0.
			Assert.All(synth.Where(s => s.Ms > marks[0] && s.Ms < marks[1] - 150), s => Assert.Equal(0.158f, s.Volume));
			Assert.All(synth.Where(s => s.Ms > marks[1]), s => Assert.Equal(0f, s.Volume));
			// Notes still sound after the second drag, so a volume of 0 mutes the cell without
			// stopping it.
			Assert.NotEmpty(synth.Where(s => s.Ms > marks[1]));
		}
	}
}
