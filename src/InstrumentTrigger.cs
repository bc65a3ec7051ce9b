using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Input;


using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Audio;


namespace MusicMatrix
{
	public static class InstrumentTrigger
	{

		// touch debouncing
		// "touch" isn't instantaneous. 
		// all xpos may show up first, followed by ypos
		// hysteresis required .. as Y moves up/down scan-lines, circuit dependent
		// we don't want to trigger over and over, while the user is scanning on the X-axis
		//
		// So take the last xTouch/yTouch and only allow a state-change when either changes

		public static uint timeStampSize = 100;
		/// <summary>
		/// One row of recent hit hashes per rack, indexed by rack number; only rows 1 and 2 are
		/// written, as synth hits skip the de-duplication.
		/// </summary>
		public static int[,] timeStampArray = new int[3,timeStampSize];	// 0:synth 1:drums 2:breakbeat
		/// <summary>
		/// Per rack, the count of filled slots in timeStampArray; initTimeStamp clears rows 1 and
		/// 2, and checkTimeStamp searches only that many slots.
		/// </summary>
		public static int[] timeStampCount = new int[3];

		/// <summary>
		/// Last cell triggered per finger, so one held finger fires once per cell rather than every
		/// frame.
		/// </summary>
		private static uint[] xCell;
		private static uint[] yCell;

		/// <summary>
		/// Must run before checkAddInstrument or addInstrument, which index these arrays by finger.
		/// </summary>
		public static void init()
		{
			xCell = new uint[Globals.MAX_FINGER_ID];
			yCell = new uint[Globals.MAX_FINGER_ID];
			for(int i=0;i<Globals.MAX_FINGER_ID;i++)
			{
				initXY(i);
			}
		}

		public static void initXY(int fingerIndex)
		{
			// A value no grid position reaches, so the next touch by this finger always counts as
			// a new cell.
			xCell[fingerIndex]=123456;
			yCell[fingerIndex]=123456;
		}

		/// <summary>
		/// Triggers only when this finger has moved to a different cell; returns false when nothing
		/// was added.
		/// </summary>
		public static bool checkAddInstrument(PlaybackInfo playInfo, MatrixInfo mi, uint xpos, uint ypos, int fingerIndex)
		{
			bool addedFlag = false;
			if (xCell[fingerIndex] != xpos || yCell[fingerIndex] != ypos)
			{
				addedFlag = InstrumentTrigger.addInstrument(playInfo,mi, xpos, ypos,fingerIndex);
			}
			return addedFlag;

		}

		/// <summary>
		/// Key-off is flagged with a timestamp, not stopped here, so the sample can release on its
		/// own schedule; breakbeats are left to finish.
		/// </summary>
		public static void stopInstrument(PlaybackInfo playInfo, uint matrixNumber)
		{
			for(int i=0;i<playInfo.instrumentInfoList.Count;i++)
			{
				if (playInfo.instrumentInfoList[i].mi.number == matrixNumber)
				{
					int r = playInfo.instrumentInfoList[i].rack;
					// break-beats play to the end
					if (r != Globals.insBreakBeatIndex)
					{
						int spCount = playInfo.instrumentInfoList[i].sampleInfoList.Count;
						for (int j=0;j<spCount;j++)
						{
							SoundPlayer sp = playInfo.instrumentInfoList[i].sampleInfoList[j].soundPlayer;
							if (sp.Status == SoundStatus.Playing)
							{
								playInfo.instrumentInfoList[i].sampleInfoList[j].keyOffFlag = true;
								playInfo.instrumentInfoList[i].sampleInfoList[j].keyOffTime = playInfo.stopwatch.ElapsedMilliseconds;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only synth samples tagged "original" get keyed off; drum and breakbeat hits run out by
		/// themselves.
		/// </summary>
		public static void stopInstruments(PlaybackInfo playInfo)
		{
			for(int i=0;i<playInfo.instrumentInfoList.Count;i++)
			{
				int r = playInfo.instrumentInfoList[i].rack;
				// only turn off synth instruments
				if (r == Globals.insSynthIndex)
				{
					int spCount = playInfo.instrumentInfoList[i].sampleInfoList.Count;
					for (int j=0;j<spCount;j++)
					{
						SoundPlayer sp = playInfo.instrumentInfoList[i].sampleInfoList[j].soundPlayer;
						if (sp.Status == SoundStatus.Playing && playInfo.instrumentInfoList[i].sampleInfoList[j].ID == "original")
						{
							playInfo.instrumentInfoList[i].sampleInfoList[j].keyOffFlag = true;
							playInfo.instrumentInfoList[i].sampleInfoList[j].keyOffTime = playInfo.stopwatch.ElapsedMilliseconds;
						}
					}
				}

			}
		}

		public static bool addInstrument(PlaybackInfo playInfo,MatrixInfo mi,uint xpos, uint ypos,int fingerIndex)
		{
			// A negative finger index (a non-touch trigger) adds the note without touching the
			// per-finger cell memory.
			if (fingerIndex >= 0)
			{
				xCell[fingerIndex] = xpos;
				yCell[fingerIndex] = ypos;
			}


			// add in drumhits, synth notes, 
			// file-playback, and osc's from pads
			PlaybackInfo.InstrumentInfo instrumentInfo = new PlaybackInfo.InstrumentInfo();

			int rackNum = mi.rack;	// synth,drums,drums
			int instNum = mi.instrument;

			// With solo on, matrices other than the selected one still trigger but at zero volume,
			// so their timing state keeps going.
			if (!playInfo.soloSwitch || mi.number == playInfo.editMatrixIndex)
			{
				instrumentInfo.volume = mi.volume;
			}
			else
			{
				instrumentInfo.volume = 0.0f;
			}

			instrumentInfo.mi = mi;

			// check for FX
			// fx off, on, on once
			if (mi.FXType > 0)
			{
				int delayMode = mi.FXType;
				int step = playInfo.delayPresets.entries[delayMode].step;
				float dv = playInfo.delayPresets.entries[delayMode].delayValue;
				if (rackNum != Globals.insBreakBeatIndex)
				{
					float d;
					// Tempo-synced delay of step sixteenths: 1000/BPM*60/4*step. At 120 BPM, step
					// 3 gives 125*3 = 375 ms.
					if (step > 0)
					{
						d = 1000.0f / playInfo.dataToSave.livePlay.BPM;
						d *= 60.0f;
						d /= 4.0f;
						d *= step;
					}
					else
					{
						// A step of zero means the preset's fixed millisecond time is used
						// instead.
						d = playInfo.delayPresets.entries[delayMode].msTime;
					}
					instrumentInfo.delayMS = (long)d;
					instrumentInfo.delayVolumeChange = dv;
					instrumentInfo.currentDelayMS = instrumentInfo.delayMS;
				}
			}

			instrumentInfo.rack = rackNum;
			instrumentInfo.instrumentNum = instNum;


			int maxSR = playInfo.player.rackBankInfoList[rackNum].instrumentBankInfoList[instNum].soundBank.Count-1;
			int trans = playInfo.player.rackBankInfoList[rackNum].instrumentBankInfoList[instNum].transpose;
			trans += mi.transpose;


			float v;
			// The automation row for this column picks the sample bank, and xpos must be below
			// automationData.Count.
			v = mi.automationData[(int)xpos];

			v++;
			// v runs from 1/ys to 1, so ff runs from about 1 up to maxSR+1. If ff is exactly 8 the
			// note is skipped but still reported as added.
			v /= mi.ys;		
			float ff = (v * maxSR) + 1;
			if (ff == 8.0f)
			{
				return true;
			}
			ff -= 1.0f;

			// Higher automation chooses a lower bank index. With maxSR 7 and v 0.5, ff is 3.5
			// after the minus one, giving offset 7-3 = 4.
			instrumentInfo.filterOffset = maxSR - ((int)ff);

			instrumentInfo.ySeqPos = (int)ypos + trans;
			// Pitch is in cents: 100 per semitone step of the row plus transpose.
			int cent = instrumentInfo.ySeqPos*100;

			float speedOverride = -1.0f;

			if (mi.rack == Globals.insDrumsIndex)
			{
				// skip automation
				instrumentInfo.filterOffset = (int)ypos - 1;	// 0=CONT for drums!
				instrumentInfo.ySeqPos = 0;
				float midi = instrumentInfo.centToHz(0);
				// Drum transpose works as a playback speed ratio against the untransposed pitch.
				speedOverride = instrumentInfo.centToHz(mi.transpose*100) / midi;
			}
			else if (mi.rack == Globals.insBreakBeatIndex)
			{
				instrumentInfo.filterOffset = (int)ypos - 1;	// 0=CONT for drums!
				instrumentInfo.ySeqPos = 0;
				// Breakbeat samples are taken as recorded at 100 BPM, so the speed scales with
				// tempo, e.g. 120 BPM gives 1.2.
				speedOverride = playInfo.dataToSave.livePlay.BPM / 100.0f;	// for 100% sample
			}

			instrumentInfo.speedOverride = speedOverride;	// apply specific overrides

			// an original sample to be played every time..
			// a sample is triggered if audio track has any values within
			// to prevent double playback trigger.. 
			if (mi.rack != Globals.insSynthIndex)// drums or breakbeat
			{
				// Key packs rack, instrument and sound, so the same drum hit already in the table
				// is not triggered twice.
				int hitKey = mi.rack << 24;
				hitKey |= instNum << 16;
				hitKey |= instrumentInfo.filterOffset;
				if (checkTimeStamp(ref timeStampArray,hitKey,mi.rack,timeStampCount[mi.rack]) == false)
				{
					timeStampArray[mi.rack,timeStampCount[mi.rack]] = hitKey;
					// The pointer stops at the row's last slot, which later hits then overwrite.
					if (timeStampCount[mi.rack] < timeStampSize - 1)
					{
						timeStampCount[mi.rack]++;
					}
					instrumentInfo.addSamplePlayer(ref playInfo,mi,speedOverride,cent,instrumentInfo.volume,0.0f,playInfo.player.rackBankInfoList[rackNum].instrumentBankInfoList[instNum].soundBank[instrumentInfo.filterOffset],"original");
				}
			}
			else	// synth can be triggered while held
			{
				instrumentInfo.addSamplePlayer(ref playInfo,mi,speedOverride,cent,instrumentInfo.volume,0.0f,playInfo.player.rackBankInfoList[rackNum].instrumentBankInfoList[instNum].soundBank[instrumentInfo.filterOffset],"original");
			}

			instrumentInfo.lastUpdateMs = playInfo.stopwatch.ElapsedMilliseconds;
			playInfo.instrumentInfoList.Add(instrumentInfo);

			return true;
		}

		public static void initTimeStamp()
		{
			timeStampCount[1]=0;
			timeStampCount[2]=0;
		}

		/// <summary>
		/// size is the fill count, not the row length; a zero count finds nothing.
		/// </summary>
		public static bool checkTimeStamp(ref int[,] array, int val, int rack, int size)
		{
			bool foundFlag = false;
			for(int i=0;i<size;i++)
			{
				if (array[rack,i] == val)
				{
					foundFlag = true;
					break;
				}
			}
			return foundFlag;
		}

	}
}
