/*
 * Tests how the sound engine handles voices, using the shared Session.Play after a Session.Reset.
 * The first tests cover the limit on voices, breakbeat voices being kept, and how long a stopped
 * voice takes to be disposed. The others cover drum hits that repeat within one update and a synth
 * fading out after key-off. Voices adds sample players straight to an instrument, while the
 * trigger tests go through InstrumentTrigger. Session.Printed is called to drain earlier output,
 * so each assertion sees only the sounds started after it.
 */
using System.Linq;
using System.Threading;
using Sce.PlayStation.Core.Audio;
using Xunit;

namespace MusicMatrix.Tests
{
	/// <summary>The sound engine's rules, run on the program's own classes in this process.</summary>
	public class EngineRuleTests
	{
		private static PlaybackInfo play = Session.Play;

		/// <summary>
		/// Adds one instrument on the given rack with count voices at the same volume. Every voice
		/// uses the first sound of the rack's first bank.
		/// </summary>
		private static PlaybackInfo.InstrumentInfo Voices(int rack, int count, float volume)
		{
			PlaybackInfo.InstrumentInfo info = new PlaybackInfo.InstrumentInfo();
			info.rack = rack;
			info.mi = play.dataToSave.livePlay.livePlayCellList[0];
			play.instrumentInfoList.Add(info);
			Sound sound = play.player.rackBankInfoList[rack].instrumentBankInfoList[0].soundBank[0];
			for (int i = 0; i < count; i++)
			{
				info.addSamplePlayer(ref play, info.mi, 0.1f, 0, volume, 0, sound, "FX");
			}
			return info;
		}

		[Fact]
		public void ANewVoicePastThirtyTwoStopsTheQuietestQuieterOneOrIsDropped()
		{
			Session.Reset();
			// 31 voices at 0.5 and one at 0.3 make 32 voices, and the output they print is thrown
			// away.
			Voices(0, 31, 0.5f);
			PlaybackInfo.InstrumentInfo quietest = Voices(0, 1, 0.3f);
			Session.Printed();

			// A 33rd voice at 0.8 is louder than the quietest one, 0.3. That voice is stopped, and
			// exactly one new sound starts.
			Voices(0, 1, 0.8f);
			string printed = Session.Printed();
			Assert.Equal(SoundStatus.Stopped, quietest.sampleInfoList[0].soundPlayer.Status);
			Assert.Contains(" sound stop ", printed);
			Assert.Single(App.Sounds(printed));

			// At 0.4 the new voice is quieter than every remaining voice, 0.5 and 0.8, so it is
			// dropped without a sound.
			Voices(0, 1, 0.4f);
			Assert.Empty(App.Sounds(Session.Printed()));
		}

		[Fact]
		public void BreakbeatVoicesAreNotStoppedToMakeRoom()
		{
			Session.Reset();
			// Thirty-two quiet voices on rack 2 fill the limit, yet a full-volume voice on rack 0
			// still gets no room.
			Voices(2, 32, 0.1f);
			Session.Printed();

			Voices(0, 1, 1f);
			Assert.Empty(App.Sounds(Session.Printed()));
		}

		[Fact]
		public void AStoppedVoiceIsDisposedThirtyThreeMillisecondsLater()
		{
			Session.Reset();
			PlaybackInfo.InstrumentInfo info = Voices(0, 1, 1f);
			info.sampleInfoList[0].soundPlayer.Stop();
			// After the first check playingCount is already 0. At about 20 ms the voice is still
			// counted, and at about 40 ms it is gone, which brackets 33 ms.
			info.checkSampleStatus(play);
			Assert.Equal(0, Globals.playingCount);
			Thread.Sleep(20);
			Assert.Equal(1, info.checkSampleStatus(play));
			Thread.Sleep(20);
			Assert.Equal(0, info.checkSampleStatus(play));
			Assert.Equal(0, Globals.activeCount);
		}

		[Fact]
		public void TheSameDrumHitIsTriggeredOncePerUpdate()
		{
			Session.Reset();
			MatrixInfo drums = play.dataToSave.livePlay.livePlayCellList[16];
			drums.xs = 16;
			drums.ys = 4;
			InstrumentTrigger.initTimeStamp();
			// Two identical hits on note 1 in the same update give one kick, and note 2 gives a
			// snare.
			InstrumentTrigger.addInstrument(play, drums, 0, 1, -1);
			InstrumentTrigger.addInstrument(play, drums, 0, 1, -1);
			InstrumentTrigger.addInstrument(play, drums, 0, 2, -1);
			Assert.Equal(new[] { "0_kick", "1_snare" }, App.Sounds(Session.Printed()).Select(s => System.IO.Path.GetFileNameWithoutExtension(s.File)));

			// Starting a new update lets the same hit sound again.
			InstrumentTrigger.initTimeStamp();
			InstrumentTrigger.addInstrument(play, drums, 0, 1, -1);
			Assert.Single(App.Sounds(Session.Printed()));

			// A full table keeps taking new hits in its last slot.
			System.Array.Clear(InstrumentTrigger.timeStampArray);
			// With the array cleared, two different hits written to the last slot both sound.
			InstrumentTrigger.timeStampCount[1] = (int)InstrumentTrigger.timeStampSize - 1;
			InstrumentTrigger.addInstrument(play, drums, 0, 1, -1);
			InstrumentTrigger.addInstrument(play, drums, 0, 2, -1);
			Assert.Equal(2, App.Sounds(Session.Printed()).Count);
		}

		[Fact]
		public void KeyOffFadesASynthVoiceOverTwoHundredMilliseconds()
		{
			Session.Reset();
			MatrixInfo synth = play.dataToSave.livePlay.livePlayCellList[0];
			synth.xs = 16;
			synth.ys = 12;
			synth.transpose = -24;
			InstrumentTrigger.addInstrument(play, synth, 0, 1, -1);
			PlaybackInfo.SampleInfo voice = play.instrumentInfoList[0].sampleInfoList[0];
			// Key-off starts a 200 ms fade. At 100 ms the voice is still playing at a middling
			// volume, and after about 210 ms it has stopped.
			InstrumentTrigger.stopInstruments(play);
			Thread.Sleep(100);
			play.instrumentInfoList[0].checkSampleStatus(play);
			Assert.InRange(voice.soundPlayer.Volume, 0.25f, 0.55f);
			Assert.Equal(SoundStatus.Playing, voice.soundPlayer.Status);
			Thread.Sleep(110);
			play.instrumentInfoList[0].checkSampleStatus(play);
			Assert.Equal(SoundStatus.Stopped, voice.soundPlayer.Status);
		}
	}
}
