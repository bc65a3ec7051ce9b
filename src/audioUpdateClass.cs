/*
 * Runs the step sequencer once per audioUpdate call. It turns stopwatch time into a 16-step
 * cursor, starts and stops matrices at loop boundaries, triggers instruments for the cells set at
 * the current step, and queues flash and glow feedback. Stop-all and resume requests from the UI
 * arrive as Globals flags and are cleared here. checkBPMChange keeps break-beat playback rates
 * tied to the tempo, and checkInstrumentStatus, called before and after triggering, removes
 * finished instrument entries and replays delayed echo copies. setTempo and resetStopwatch rebase
 * the timing so the cursor either continues or restarts at step 0.
 */
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace MusicMatrix
{
	public class audioUpdateClass : PlaybackInfo
	{
	    /// <summary>
	    /// Restarting the stopwatch alone would make the cursor jump. Adding lastPT, the steps
	    /// measured at the old tempo on the last update, into previousPT lets counting continue
	    /// from there. Example: at 120 BPM a step is 125 ms, so after 1250 ms previousPT grows by
	    /// 10 and the cursor carries on from step 10 at the new rate.
	    /// </summary>
	    public static void setTempo(int newBPM)
		{
			Globals.playInfo.dataToSave.livePlay.BPM = newBPM;	
			
			// we need to reset the stopwatch
			Globals.playInfo.tempoStopwatch.Reset();
			Globals.playInfo.tempoStopwatch.Start();
			Globals.playInfo.previousPT += Globals.playInfo.lastPT;
			Globals.playInfo.dataToSave.livePlay.startTimeMS = 0;
		}
		
	    /// <summary>
	    /// Restarts timing from step 0. lastCursorPosition is set to 2 so it differs from cursor 0,
	    /// and audioUpdate then treats step 0 as a new step and fires it in the same pass.
	    /// </summary>
	    public static void resetStopwatch(ref PlaybackInfo playInfo)
		{
			playInfo.tempoStopwatch.Reset();
			playInfo.tempoStopwatch.Start();
			playInfo.dataToSave.livePlay.startTimeMS = 0;
			playInfo.previousPT = 0;
			playInfo.lastCursorPosition = 2;
		}
	    public static void audioUpdate(string tag, ref PlaybackInfo playInfo)
		{
			InstrumentTrigger.initTimeStamp();

			int i;
			int k;
            MatrixInfo mi;
			// A stop-all request stops every sound player, marks every cell stopped and empties
			// the playing list. This happens before timing, so the rest of the pass sees nothing
			// playing.
			if(Globals.stopAllPlayingFlag)
			{
                jConsole.WriteLine("stop audio..");
                
				for(i=0;i<playInfo.instrumentInfoList.Count;i++)
				{
					for(int j=0;j<playInfo.instrumentInfoList[i].sampleInfoList.Count;j++)
					{
                        playInfo.instrumentInfoList[i].sampleInfoList[j].soundPlayer.Stop();
					}
				}
				
				for (k=0;k<playInfo.dataToSave.livePlay.livePlayCellList.Count;k++)
                {
					mi = playInfo.dataToSave.livePlay.livePlayCellList[k];
					mi.playStatus = false;
					mi.stopFlag = true;
				}

				playInfo.dataToSave.livePlay.matrixPlayingList.Clear();
				Globals.stopAllPlayingFlag = false;
			}


            List<MatrixInfo> tempPlayingList = new List<MatrixInfo>();


			checkBPMChange(playInfo);
			checkInstrumentStatus(ref playInfo.player.rackBankInfoList, ref playInfo);
			
			float playTimeTemp = playInfo.tempoStopwatch.ElapsedMilliseconds;
			playInfo.playLast = playTimeTemp;
			playTimeTemp -= -playInfo.dataToSave.livePlay.startTimeMS;

			float playBPM = playInfo.dataToSave.livePlay.BPM;
			// Steps are sixteenth notes. At 120 BPM a beat is 500 ms and a step is 125 ms, so 1000
			// ms elapsed gives playTime 8 before previousPT is added.
			float playMSperBeat = (60000/playBPM)/4;
			
			
			float playTime = (playTimeTemp)/playMSperBeat;
			playInfo.lastPT = playTime;
			playTime += playInfo.previousPT;

			playInfo.lastCursorPosition = playInfo.cursorPosition;
			// The 0.05-step bias rounds a value just under a whole step upward, so 3.96 becomes
			// step 4. Modulo 16 then wraps the cursor into a 16-step loop.
			playInfo.cursorPosition = (uint)(playTime+0.05f);
			playInfo.cursorPosition %= 16;
			bool dotFlag = false;
			bool somethingPlayed = false;
			
			// Each matrix saved by the stop-all press is looked up by its number in
			// livePlayCellList and set to not playing and not stopped, so the start block below
			// restarts it.
			if(Globals.resumePlayingFlag)
			{
				for (i=0;i<playInfo.dataToSave.livePlay.resumePlayingList.Count;i++)
				{
					MatrixInfo mi2 = playInfo.dataToSave.livePlay.livePlayCellList[(int)playInfo.dataToSave.livePlay.resumePlayingList[i].number];
					mi2.playStatus = false;
					mi2.stopFlag = false;
					mi2.triggerPlay = true;
				}
				
			}

			for (i=0;i<playInfo.dataToSave.livePlay.livePlayCellList.Count;i++)
			{
				mi = playInfo.dataToSave.livePlay.livePlayCellList[i];
				
				
				// play from beginning
				if(playInfo.cursorPosition == 0 && playInfo.cursorPosition != playInfo.lastCursorPosition)
				{
				    if((!mi.playStatus) && (mi.stopFlag==false))
                    {
						mi.lastCursorPosition = mi.cursorPosition + 10;
					}
					
				}
				// Start and stop decisions happen only on a resume, a wrap to step 0, or when
				// nothing is playing. The last case lets the first matrix start at once instead of
				// waiting for a wrap.
				if(Globals.resumePlayingFlag || (playInfo.cursorPosition == 0 && playInfo.cursorPosition != playInfo.lastCursorPosition) || playInfo.dataToSave.livePlay.matrixPlayingList.Count == 0)
				{
					if(i==0)
					{
						// at beginning, we need to reset stuff
						for(int j2=0;j2<playInfo.dataToSave.livePlay.livePlayPresetCellList.Count;j2++)
						{
							playInfo.dataToSave.livePlay.livePlayPresetCellList[j2].playStatus = false;
						}
					}

					// Before an idle, unstopped cell is started, any entry with the same ID is
					// removed from the playing list so it cannot be listed twice; j-- keeps the
					// index on the following entry.
					if((!mi.playStatus) && (mi.stopFlag==false))
					{
						for(int j=0;j<playInfo.dataToSave.livePlay.matrixPlayingList.Count;j++)
						{
							if(mi.ID == playInfo.dataToSave.livePlay.matrixPlayingList[j].ID)
							{
								jConsole.WriteLine("ERROR - Trying to trigger a matrix that is already playing");
								jConsole.WriteLine("Failing nicely");
								playInfo.dataToSave.livePlay.matrixPlayingList.RemoveAt(j);
								j--;
								
							}
						}
						
						// If this is the first matrix to start, timing restarts so it begins at
						// step 0 rather than partway through the loop.
						if(playInfo.dataToSave.livePlay.matrixPlayingList.Count == 0)
						{
							// if no other matrices started, reset time
							resetStopwatch(ref playInfo);
							playTimeTemp = 0;
							playInfo.cursorPosition = 0;
						}

						

						
						// Started cells are collected in tempPlayingList and added after the loop,
						// so every cell in this pass is judged against the same playing list.
						// Setting stopFlag to onceOffFlag means a once-off matrix plays a single
						// loop.
						mi.cursorPosition = 0;
						mi.lastCursorPosition = 10;
						mi.stopFlag = mi.onceOffFlag;
						mi.playStatus = true;
						somethingPlayed = true;
						tempPlayingList.Add(mi);
					}
					else if(mi.playStatus)
					{
						// A playing matrix with stopFlag set is removed at this boundary.
						// playStatus is cleared only if its ID is found in the list.
						if(mi.stopFlag)
						{
                            for (int j = 0; j < playInfo.dataToSave.livePlay.matrixPlayingList.Count; j++)
                            {
                                if (mi.ID == playInfo.dataToSave.livePlay.matrixPlayingList[j].ID)
                                {
                                    mi.playStatus = false;
                                    playInfo.dataToSave.livePlay.matrixPlayingList.RemoveAt(j);
									break;
								}
							}
							
						}
						else
						{
                            //matrix is playing and not stopped. If once off is on, we'll turn on the stop flag
                            if (mi.stopFlag == false)
                            {
                                mi.stopFlag = mi.onceOffFlag;
                            }
                        }
                    }
                }
            }

			if(Globals.resumePlayingFlag)
			{
				Globals.resumePlayingFlag = false;
				Globals.resumeTriggered = true;
			}

			if(somethingPlayed)
            {
				for(i=0;i<tempPlayingList.Count;i++)
				{
                    tempPlayingList[i].playStatus = true;
                    tempPlayingList[i].stopFlag = tempPlayingList[i].onceOffFlag;
					playInfo.dataToSave.livePlay.matrixPlayingList.Add(tempPlayingList[i]);
				}
			}


			// Processed glow slots are recycled as empty, and the first empty slot receives this
			// pass's flashes. It stays -1 when no slot is free.
			int flashGlowBankCellNumber = -1;
			

			// Flash and Glow
			// Find a free cell
			for(int fgx=0;fgx < playInfo.matrixNewGlowBank.glowList.Count; fgx++)
			{
				if(playInfo.matrixNewGlowBank.glowList[fgx].status == playInfo.matrixNewGlowBank.GlowList_Processed)
				{
					playInfo.matrixNewGlowBank.glowList[fgx].list.Clear();
					playInfo.matrixNewGlowBank.glowList[fgx].status = playInfo.matrixNewGlowBank.GlowList_Empty;
				}
			}
			
			for(int fgx=0;fgx < playInfo.matrixNewGlowBank.glowList.Count; fgx++)
			{
				if(playInfo.matrixNewGlowBank.glowList[fgx].status == playInfo.matrixNewGlowBank.GlowList_Empty)
				{
					flashGlowBankCellNumber = fgx;
					break;
				}
			}
			
			
			
			Globals.playingMatrices = playInfo.dataToSave.livePlay.matrixPlayingList.Count;

			
			for (i=0;i<playInfo.dataToSave.livePlay.matrixPlayingList.Count;i++)
			{
				MatrixInfo currentMI = playInfo.dataToSave.livePlay.matrixPlayingList[i];
				currentMI.cursorPosition = playInfo.cursorPosition;
				uint cp = currentMI.cursorPosition;
				
                if(playInfo.cursorPosition != playInfo.lastCursorPosition)
                {
					currentMI.lastCursorPosition = cp;
					
					// Columns at or beyond xs play nothing, so a matrix narrower than 16 steps is
					// silent for the rest of the loop.
					if(currentMI.cursorPosition < currentMI.xs)
					{
                        uint localYMax = currentMI.ys;
						bool firstInstrument = false;
						
						// stopInstruments runs once per loop, at step 0, and only for the first
						// matrix in the playing list.
						if(currentMI.cursorPosition == 0 && i==0)
						{
							// start of the beat, first playing matrix
							InstrumentTrigger.stopInstruments(playInfo);
							
						}
						
						bool oneSynthPerLoop = false;
						for (uint j = 0; j < localYMax; j++)
                        {
							// For each active, unmuted cell in this column: in the edit screen
							// only the edited matrix flashes, once for every active cell. In live
							// play each matrix flashes once per step, on its first active cell.
							// dotFlag is set only when a glow slot exists.
							if(currentMI.matrixArray[currentMI.cursorPosition][j].status == 1 && !currentMI.mute)
							{
								if(playInfo.EditMatrixScreen == true)
                                {
                                    if (currentMI.ID == playInfo.dataToSave.livePlay.livePlayCellList[playInfo.editMatrixIndex].ID)
                                    {
										if(flashGlowBankCellNumber >= 0)
										{
											dotFlag = true;
										}
                                        playInfo.player.addFlash(playInfo.editMatrixIndex, flashGlowBankCellNumber, cp, j, playInfo);
                                    }
                                }
                                else
                                {
                                    if (!firstInstrument)
                                    {

                                        firstInstrument = true;
										if(flashGlowBankCellNumber >= 0)
										{
											dotFlag = true;
										}
										
                                        playInfo.player.addFlash((int)currentMI.number, flashGlowBankCellNumber, cp, j, playInfo);
                                    }
                                }

                                // Example: with ys 8, row 0 gives 8 and row 7 gives 1.
                                uint cyPos = currentMI.ys - j;       // y position from the bottom
                                // For the synth rack the instrument is stopped before its first
                                // note in this column, only once per column, so later notes in the
                                // same column are added alongside it.
                                if (currentMI.rack == Globals.insSynthIndex && oneSynthPerLoop == false)
                                {
                                    oneSynthPerLoop = true;
                                    InstrumentTrigger.stopInstrument(playInfo, currentMI.number);
                                }
                                InstrumentTrigger.addInstrument(playInfo, currentMI, currentMI.cursorPosition, cyPos, -1);
                            }
                        }
                    }
                }
            }

			// The second pass also covers the sample players just added above.
			checkInstrumentStatus(ref playInfo.player.rackBankInfoList, ref playInfo);
			
			// A glow slot is marked ready only when a flash was written to it.
			if(dotFlag)
			{
			
				playInfo.matrixNewGlowBank.glowList[flashGlowBankCellNumber].status = playInfo.matrixNewGlowBank.GlowList_ReadyToProcess;
			}
	        
		}
		

		
		
		
	    /// <summary>
	    /// Runs only when BPM differs from lastBPM. Break-beat players get the rate BPM/100, so 100
	    /// BPM plays at normal speed and 120 BPM at 1.2.
	    /// </summary>
	    public static void checkBPMChange(PlaybackInfo playInfo)
		{
			if(playInfo.dataToSave.livePlay.BPM != playInfo.dataToSave.livePlay.lastBPM)
			{
				// there has been a change, we need to go through each ins and change the pitch

				for(int i=0; i<playInfo.instrumentInfoList.Count; i++)
				{
					if(playInfo.instrumentInfoList[i].rack == Globals.insBreakBeatIndex)
					{
						// breakbeat changed by BPM
						for(int j=0;j<playInfo.instrumentInfoList[i].sampleInfoList.Count;j++)
						{
                            playInfo.instrumentInfoList[i].sampleInfoList[j].soundPlayer.PlaybackRate = playInfo.dataToSave.livePlay.BPM / 100.0f;

						}
					}
				}
				
				// need to set last BPM
				playInfo.dataToSave.livePlay.lastBPM = playInfo.dataToSave.livePlay.BPM;
			}
		}
		
		
		
	    /// <summary>
	    /// Entries whose sample status is 0 and that have no delay are removed, and i-- keeps the
	    /// index on the entry that shifts into place. Delayed entries count currentDelayMS down by
	    /// the time elapsed on playInfo.stopwatch since lastUpdateMs. When it runs out, the delay
	    /// is reloaded and an echo plays.
	    /// </summary>
	    public static void checkInstrumentStatus(ref List<RackBankInfoList> rackBankInfoList, ref PlaybackInfo playInfo)
		{

			for(int i=0; i<playInfo.instrumentInfoList.Count; i++)
			{
				int sampleStatus = playInfo.instrumentInfoList[i].checkSampleStatus(playInfo);

				if(sampleStatus == 0 && playInfo.instrumentInfoList[i].delayMS == 0)
				{

                        playInfo.instrumentInfoList.RemoveAt(i);
						
						i--;

				}
				else if(playInfo.instrumentInfoList[i].delayMS > 0)
				{
					long timeNow = playInfo.stopwatch.ElapsedMilliseconds;
					long timeChange = timeNow - (long)playInfo.instrumentInfoList[i].lastUpdateMs;
					
					playInfo.instrumentInfoList[i].currentDelayMS -= (timeChange);
					playInfo.instrumentInfoList[i].lastUpdateMs = playInfo.stopwatch.ElapsedMilliseconds;
					
					if(playInfo.instrumentInfoList[i].currentDelayMS <= 0)
					{
						playInfo.instrumentInfoList[i].currentDelayMS += playInfo.instrumentInfoList[i].delayMS;
						
						// The echo volume is volume times delayVolume, and delayVolume is then
						// scaled by delayVolumeChange. Echoes end once delayVolume is 0.01 or
						// less. Example: starting at 1 with a change of 0.5, seven echoes play,
						// the last at 1/64 of volume.
						float newVolume = playInfo.instrumentInfoList[i].volume;
						newVolume *= playInfo.instrumentInfoList[i].delayVolume;
						playInfo.instrumentInfoList[i].delayVolume *= playInfo.instrumentInfoList[i].delayVolumeChange;
						
						if(playInfo.instrumentInfoList[i].delayVolume <= 0.01f)
						{
							playInfo.instrumentInfoList[i].delayMS = 0;
						}
						
						float newTone = 0.0f;	// default to no change
						int ySeqPos = playInfo.instrumentInfoList[i].ySeqPos * 100;
						
						// A change of exactly 1.0 gives one repeat, raised 40 on the ySeqPos scale
						// of 100 per row. Otherwise the tone is random in [-1, 1): Next(4000)
						// divided by 2000 gives 0 to 1.9995, and subtracting 1 gives the final
						// range.
						if(playInfo.instrumentInfoList[i].delayVolumeChange == 1.0)
						{
							playInfo.instrumentInfoList[i].delayMS = 0;
							ySeqPos += 40;
						}
						else
						{
							int rnd2 = Globals.rnd.Next(4000);
							newTone = (float) rnd2/ (4000/2);
							newTone-= 1.0f;
						}
						
						int rack=playInfo.instrumentInfoList[i].rack;
						int instrumentNum=playInfo.instrumentInfoList[i].instrumentNum;
						
						// The echo sound comes from the rack bank, selected by rack, instrument
						// number and filterOffset, and is played tagged "FX".
						Sound soundToPlay = rackBankInfoList[rack].instrumentBankInfoList[instrumentNum].soundBank[playInfo.instrumentInfoList[i].filterOffset];
                        playInfo.instrumentInfoList[i].addSamplePlayer(ref playInfo, playInfo.instrumentInfoList[i].mi, playInfo.instrumentInfoList[i].speedOverride, ySeqPos, newVolume, newTone, soundToPlay, "FX");

					}
				}

			}
		}

	}



}
