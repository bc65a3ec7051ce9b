/*
 * Checks two editor rules on the shared Session.Play, which each test first returns to a known
 * state with Session.Reset. The first test presses the mode button on a synth, a drum and a
 * breakbeat matrix and records Globals.editType after each press. The second test runs the audio
 * update loop on an echoing cell and reads the timing and volume of the sounds from the session's
 * printed output.
 */
using System.Linq;
using System.Threading;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>Rules the editor's jobs rest on, run on the program's own classes in this process.</summary>
	public class EditorRuleTests
	{
		[Fact]
		public void ModeButtonCyclesEditPlayEditFxForSynthSkipsFxForDrumsAndIgnoresBreakbeat()
		{
			Session.Reset();
			Session.Play.editMatrixIndex = 0;
			MatrixEditScreen.matrixWidgetInit(Session.Play);
			Globals.editType = Globals.EDIT_ONLY;
			// Each call runs the mode button once and records the edit type it leaves. Starting
			// from EDIT_ONLY, three presses give 1, 2, 0, so the cycle returns to its start.
			int[] synth = Enumerable.Range(0, 3).Select(i => { Callbacks.editMatrixModeCallback(null, null); return Globals.editType; }).ToArray();
			Assert.Equal(new[] { 1, 2, 0 }, synth);

			// Matrix 16 cycles through only two types, 1 then 0, and automation stays off.
			Session.Play.editMatrixIndex = 16;
			int[] drums = Enumerable.Range(0, 2).Select(i => { Callbacks.editMatrixModeCallback(null, null); return Globals.editType; }).ToArray();
			Assert.Equal(new[] { 1, 0 }, drums);
			Assert.False(Session.Play.automationSwitch);

			// On matrix 24 a press leaves the edit type at 0.
			Session.Play.editMatrixIndex = 24;
			Callbacks.editMatrixModeCallback(null, null);
			Assert.Equal(0, Globals.editType);
		}

		[Theory]
		[InlineData(1, new[] { 1f, 0.25f, 0.05f, 0.01f }, 375)]
		[InlineData(5, new[] { 1f, 0.25f }, 50)]
		public void EchoRepeatsAtThePresetDelayFadingUntilItEnds(int preset, float[] volumes, int delayMs)
		{
			Session.Reset();
			MatrixInfo mi = Session.Play.dataToSave.livePlay.livePlayCellList[0];
			mi.xs = 16;
			mi.ys = 12;
			mi.FXType = preset;
			Session.Play.dataToSave.livePlay.BPM = 120;
			InstrumentTrigger.addInstrument(Session.Play, mi, 0, 8, -1);
			PlaybackInfo play = Session.Play;
			// 400 updates about 5 ms apart take at least two seconds. That covers preset 1's four
			// notes, which come 375 ms apart.
			for (int i = 0; i < 400; i++)
			{
				audioUpdateClass.checkInstrumentStatus(ref play.player.rackBankInfoList, ref play);
				Thread.Sleep(5);
			}

			var notes = App.Sounds(Session.Printed());
			Assert.Equal(volumes, notes.Select(n => n.Volume));
			// Zip pairs each note with the one before it. Each gap must be no more than 5 ms early
			// and no more than 20 ms late, for example 370 to 395 ms for preset 1.
			Assert.All(notes.Skip(1).Zip(notes), p => Assert.InRange(p.First.Ms - p.Second.Ms, delayMs - 5, delayMs + 20));
			// Once the echo has ended, no instrument may still be waiting on a delay.
			Assert.Empty(Session.Play.instrumentInfoList.Where(i => i.delayMS > 0));
		}
	}
}
