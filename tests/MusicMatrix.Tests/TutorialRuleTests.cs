/*
 * Builds a three-step tutorial list directly on the tutorial class and starts a replay. It then
 * polls processReplay until it reports the end, sampling cell stop flags and BPM at chosen replay
 * times to check when steps fire and how a slide moves.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>The replay's rules, run on the program's own tutorial class in this process.</summary>
	public class TutorialRuleTests
	{
		/// <summary>
		/// Builds one replay step: the widget it acts on, its start and length in ms, and its
		/// values, which for a slide are the start and end.
		/// </summary>
		private static tutorialInfo Step(string widget, long start, float length, params float[] values)
		{
			return new tutorialInfo { widgetToProcess = widget, startTimeMs = start, lengthTimeMs = length, val = new List<float>(values) };
		}

		[Fact]
		public void StepsWaitForTheirTimeSlidesInterpolateAndOneShotStepsRunOnce()
		{
			// A fresh session starts with the cells stopped and the tempo at 130, which the early
			// samples rely on.
			Session.Reset();
			MatrixInfo cell = Session.Play.dataToSave.livePlay.livePlayCellList[2];
			tutorial.tInfo = new tutorialInfoList { tList = new List<tutorialInfo> {
				Step(tutorial.widget.toggleCellOnOff, 100, 0, 2),
				Step(tutorial.widget.toggleCellOnOff, 110, 300, 3),
				Step(tutorial.widget.tempoSlider, 200, 1000, 100, 200) } };
			MatrixInfo held = Session.Play.dataToSave.livePlay.livePlayCellList[3];
			tutorial.startReplay();

			int? early = null, middle = null;
			bool toggledEarly = true, heldEarly = false;
			Stopwatch clock = Stopwatch.StartNew();
			bool done = false;
			// The three-second wall-clock limit ends a replay that never finishes, so the test
			// fails on done instead of hanging.
			while (!done && clock.ElapsedMilliseconds < 3000)
			{
				// Time is read before processReplay, so each sample is judged against the replay
				// time that step processing saw.
				long t = tutorial.replayTimer.ElapsedMilliseconds;
				done = tutorial.processReplay();
				Session.Play.spriteSheets[4].spriteTexture.reset();
				if (t < 90) toggledEarly = !cell.stopFlag;
				if (t < 380) heldEarly |= !held.stopFlag;
				if (t < 190) early = Session.Play.dataToSave.livePlay.BPM;
				// At 700 ms the slide starting at 200 ms is halfway through its 1000 ms, giving
				// about 150 between 100 and 200.
				if (t > 680 && t < 720) middle = Session.Play.dataToSave.livePlay.BPM;
				System.Threading.Thread.Sleep(5);
			}

			Assert.True(done);
			Assert.False(toggledEarly);
			Assert.False(cell.stopFlag);
			// A toggle with a length is taken once, when it ends.
			Assert.False(heldEarly);
			Assert.False(held.stopFlag);
			Assert.Equal(130, early);
			Assert.InRange(middle.Value, 145, 155);
			Assert.Equal(200, Session.Play.dataToSave.livePlay.BPM);
		}
	}
}
