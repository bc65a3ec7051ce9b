/*
 * Records timed user interactions with the music screens as a list of tutorial entries, saves or
 * loads that list as XML, and replays it frame by frame. Recording runs through startRecord, then
 * for each interaction createEntry, optional addValue, modifyValue, setWidget or setEndXY calls,
 * and finishEntry; all of these write the open entry at tList[count], timed by tTimer. Replay
 * starts with startReplay. processReplay is then called repeatedly: it waits on replayTimer for
 * each entry's start, interpolates the entry's motion, passes the entry to processTutorialFunction
 * to change the app state, and moves to the next entry. Both paths queue expanding circle flashes,
 * which processFlashList draws and removes when they expire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{
	/// <summary>
	/// One fading circle drawn by processFlashList. startMs is read from
	/// Globals.playInfo.stopwatch, not from the tutorial timers, and lengthMs is the lifetime
	/// already halved by addFlash.
	/// </summary>
	public class tutorialScreenFlash
    {
        public float xPos;
        public float yPos;
        public float startMs;
        public float lengthMs;
    }
	
    /// <summary>
    /// Holds all tutorial state in static fields, so there is one recording or replay at a time,
    /// and init must run before any other member touches the lists or timers.
    /// </summary>
    public static class tutorial
    {
        /// <summary>
        /// The widget and action names are stored as strings in each entry and in the saved XML.
        /// processTutorialFunction matches them with string ==, which compares values, so an entry
        /// loaded from a file matches as long as its text is the same.
        /// </summary>
        public static class widget
        {
            public static string instrumentSelect = "instrumentSelect";
            public static string instrumentButton = "instrumentButton";
            public static string echoSelect = "echoSelect";
            public static string soloSelect = "soloSelect";
            public static string echoButton = "echoButton";

            public static string tempoSlider = "tempoSlider";
            public static string transposeSlider = "transposeSlider";
            public static string matrixCell = "matrixcell" ;
            public static string matrixBit = "matrixbit";
            public static string menuSelect = "menuselect" ;
            public static string exitMatrixEditor = "exitMatrixEditor";
            public static string exitPalettePlayer = "exitPalettePlayer";
            public static string loopButton = "loopButton";
            public static string automation = "automation";
            public static string editMatrixModeButton = "editMatrixModeButton";

            public static string toggleCellOnOff = "toggleCellOnOff";

            public static string matrixVolume = "matrixVolume";

            public static string closeEchoMenu = "closeEchoMenu";
            public static string closeInstMenu = "closeInstMenu";
        }

        public static class action
        {
            public static string press = "press";
            public static string release = "release";
            public static string on = "on";
            public static string off = "off";
            public static string volume = "volume";
            public static string exitScreen = "exitScreen";
            public static string doNothing = "nop";
        }


        /// <summary>
        /// count is the index of the entry being built. It equals the number of finished entries as
        /// long as each createEntry is paired with a finishEntry.
        /// </summary>
        public static string requestTutorialLoad = "";
        public static bool createTutorial = false;
        public static bool replayMode = false;
        public static bool testMode = false;
        public static int count;
        /// <summary>
        /// processIndex is the replay cursor into tInfo.tList. createFlag is true between
        /// createEntry and finishEntry while an entry is open.
        /// </summary>
        public static int processIndex = 0;
        public static Stopwatch tTimer;
        public static Stopwatch replayTimer;
        public static bool createFlag = false;
        public static float totalLengthMs = 0;
        public static float oldTime = 0;
        
        public static List<tutorialScreenFlash> tutorialScreenFlashList;
		public static tutorialInfoList tInfo;
       
        public static void init()
        {
            tInfo = new tutorialInfoList();
            tInfo.tList = new List<tutorialInfo>();
            count = 0;
            tTimer = new Stopwatch();
            tutorialScreenFlashList = new List<tutorialScreenFlash>();
            replayTimer = new Stopwatch();
            
        }
		
        /// <summary>
        /// Needs at least one entry, because it reads the last item of tList. totalLengthMs is the
        /// last listed entry's start plus its length, for example 4000 + 500 = 4500 ms.
        /// </summary>
        public static void startReplay()
        {
            createTutorial = false;
            replayMode = true;
            processIndex = 0;

            totalLengthMs = tInfo.tList[tInfo.tList.Count-1].startTimeMs + tInfo.tList[tInfo.tList.Count-1].lengthTimeMs;
            replayTimer.Reset();
            replayTimer.Start();

            
        }
		
        public static void startRecord()
        {
            tInfo.tList.Clear();
            count = 0;
            createFlag = false;
            createTutorial = true;
            replayMode = false;
            tTimer.Reset();
            tTimer.Start();
        }
		
        /// <summary>
        /// Returns true only on the one call that finds the cursor past the end, which also clears
        /// replayMode. Later calls return false and keep drawing flashes. Entry state 0 means
        /// waiting for the start time and 1 means active. Each entry is reset to 0 when done, so
        /// the list can be replayed again.
        /// </summary>
        public static bool processReplay()
        {
			
            if (replayMode == false)
            {
                processFlashList();
                return false;
            }
            if (processIndex >= tInfo.tList.Count)
            {
                replayMode = false; // finished tutorial
                return true;
            }
            int state = tInfo.tList[processIndex].state;
            float startTimeMs = tInfo.tList[processIndex].startTimeMs;
			
            oldTime = startTimeMs;
			
            tutorialInfo ti = tInfo.tList[processIndex];
            if (state == 0)
            {
                // An entry becomes active only once replayTimer reaches its startTimeMs, so
                // entries fire in list order even if their times overlap.
                if (replayTimer.ElapsedMilliseconds >= startTimeMs)
                {
                    tInfo.tList[processIndex].state = 1;
                    state = 1;
                }
            }
            if (state == 1)
            {
                bool doneFlag = true;
                float timeLength = tInfo.tList[processIndex].lengthTimeMs;
                float timePosn = 1.0f;
                // A negative length skips the motion and leaves timePosn at 1 and doneFlag true,
                // so the entry finishes on this call. A zero length reaches endTime at once and
                // also finishes on its first active call.
                if (timeLength >= 0)
                {
                    float endTime = timeLength + startTimeMs;
                    if (replayTimer.ElapsedMilliseconds >= endTime)
                    {
                        addFlash(ti.xEndPos, ti.yEndPos, 1000f, endTime);
                    }
                    else
                    {
                        // Fraction of the slide elapsed. For example, start 2000, length 500 and
                        // elapsed 2250 give 250 / 500 = 0.5, halfway between start and end
                        // position.
                        timePosn = replayTimer.ElapsedMilliseconds - startTimeMs;
                        timePosn = timePosn / timeLength;
                        float ypos = (1 - timePosn) * ti.xPos + timePosn * ti.xEndPos;
                        float xpos = (1 - timePosn) * ti.yPos + timePosn * ti.yEndPos;
                        // The flash follows the interpolated point each frame. 1/0.004f is 250,
                        // which addFlash halves to a 125 ms lifetime, while the final flash at the
                        // end uses 1000 and gets 500 ms.
                        addFlash(ypos, xpos, 1/0.004f, endTime);
                        doneFlag = false;
                    }
                }
                // Runs on every call while the entry is active. Branches that do not check
                // doneFlag therefore repeat each frame until the slide ends.
                processTutorialFunction(ti, doneFlag, timePosn);
                if (doneFlag == true)
                {
                    tInfo.tList[processIndex].state = 0; // reset
                    processIndex++;
                }
            }
            processFlashList();
            return false;
        }

        /// <summary>
        /// Applies one entry to the live app state by widget name. val holds that widget's recorded
        /// numbers, and each branch reads the indexes it expects.
        /// </summary>
        static public void processTutorialFunction(tutorialInfo ti, bool doneFlag, float delta)
        {
            // delta - how far into the slide we are ( 0..1 )

            if (ti.widgetToProcess == tutorial.widget.toggleCellOnOff)
            {
                // A toggle is taken once, on the entry's last call.
                if (doneFlag == true)
                {
                    int index = Convert.ToInt32(ti.val[0]);
                    PaletteScreen.toggleMatrixOnOff(Globals.playInfo, index);
                }
            }
            else if (ti.widgetToProcess == tutorial.widget.matrixVolume)
            {
                // Volume is blended linearly. With val[1] = 0.2, val[2] = 0.8 and delta 0.5, the
                // result is 0.2 * 0.5 + 0.8 * 0.5 = 0.5.
                int index = Convert.ToInt32(ti.val[0]);
                double startVol = Convert.ToDouble(ti.val[1]);
                double endVol = Convert.ToDouble(ti.val[2]);
                double vol = (startVol * (1 - delta)) + (endVol * delta);
                PaletteScreen.setMatrixVolume(Globals.playInfo,index, (float)vol);
            }
            else if (ti.widgetToProcess == tutorial.widget.tempoSlider)
            {
                double startTempo = Convert.ToDouble(ti.val[0]);
                double endTempo = Convert.ToDouble(ti.val[1]);
                // The tempo is truncated to int. For example, 100 to 140 at delta 0.25 gives 110.
                // Only when that differs from the current BPM are the handle and audio tempo
                // updated, so repeated frames at the same tempo do nothing.
                int tempo = (int)(startTempo * (1 - delta) + (endTempo * delta));
                int oldTempo = Globals.playInfo.dataToSave.livePlay.BPM;
                if (oldTempo != tempo)
                {
                    float ypos = ti.yStartPos * (1 - delta) + ti.yEndPos * delta;
                    // The handle's y position is measured up from the slider's bottom edge (y +
                    // h), so a larger recorded position puts the handle higher.
                    ypos = (paletteDisplayInfo.sliderList[0].y + paletteDisplayInfo.sliderList[0].h) - ypos;
                    paletteDisplayInfo.sliderList[0].handleYPos = (int)ypos;
                    audioUpdateClass.setTempo(tempo);
                }
            }
            else if (ti.widgetToProcess == tutorial.widget.exitPalettePlayer)
            {
                if (doneFlag == true)
                {
                    int destScreen = Convert.ToInt32(ti.val[0]);
                    PaletteScreen.initScreenSwap(Globals.playInfo, destScreen);
                }
            }
            else if (ti.widgetToProcess == tutorial.widget.exitMatrixEditor)
            {
                if (doneFlag == true)
                {
                    int destScreen = Convert.ToInt32(ti.val[0]);
                    PaletteScreen.initScreenSwap(Globals.playInfo, destScreen);
                }
            }

            else if (ti.widgetToProcess == tutorial.widget.matrixBit)
            {
                MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
                uint y = Convert.ToUInt32(ti.val[0]);
                uint x = Convert.ToUInt32(ti.val[1]);
                // ActiveCount changes only when the status really flips, so replaying "on" over a
                // cell that is already on leaves the count unchanged.
                int oldStatus = mi.matrixArray[y][x].status;
                if (ti.startAction == tutorial.action.on)
                {
                    mi.matrixArray[y][x].status = 1;
                    if (oldStatus != 1)
                    {
                        mi.ActiveCount++;
                    }
                }
                else if (ti.startAction == tutorial.action.off)
                {
                    mi.matrixArray[y][x].status = 0;
                    if (oldStatus != 0)
                    {
                        mi.ActiveCount--;
                    }
                }

            }
            else if (ti.widgetToProcess == tutorial.widget.transposeSlider)
            {
                double sourcePosn = Convert.ToDouble(ti.val[0]);
                double destPosn = Convert.ToDouble(ti.val[1]);
                // The (int) cast truncates toward zero. For example, 0 to 5 at delta 0.5 gives
                // 2.5, which becomes 2.
                int transposeVal = (int)(sourcePosn * (1 - delta) + destPosn * delta);
                jConsole.WriteLine("source:" + sourcePosn + " dest:" + destPosn);
                float ypos = ti.yStartPos * (1 - delta) + ti.yEndPos * delta;
                ypos = (matrixDisplayInfo.sliderList[0].y + matrixDisplayInfo.sliderList[0].h) - ypos;
                matrixDisplayInfo.sliderList[0].handleYPos = (int)ypos;
                matrixDisplayInfo.sliderList[0].current = transposeVal;
                Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex].transpose = transposeVal;
            }
            else if (ti.widgetToProcess == tutorial.widget.automation)
            {
                // automation data slider
                MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
                uint sourceVal = Convert.ToUInt32(ti.val[0]);
                uint destVal = Convert.ToUInt32(ti.val[1]);
                // val[0] is the automation slot index and val[1] the value stored there.
                mi.automationData[(int)sourceVal] = destVal;
            }
            else if (ti.widgetToProcess == tutorial.widget.editMatrixModeButton)
            {
                // Notes/Automation button at top of Matrix Editor
                int editVal = Convert.ToInt32(ti.val[0]);
                if (editVal == Globals.EDIT_AUTOMATION)
                {
                    Globals.playInfo.automationSwitch = true;
                }
                else
                {
                    Globals.playInfo.automationSwitch = false;
                }
                Globals.editType = editVal;
            }
            else if (ti.widgetToProcess == tutorial.widget.loopButton)
            {
                // A nonzero recorded float becomes true.
                bool loopFlag = Convert.ToBoolean(ti.val[0]);
                jConsole.WriteLine("loop: " + loopFlag);
                MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
                mi.onceOffFlag = loopFlag;
            }
            else if (ti.widgetToProcess == tutorial.widget.instrumentButton)
            {
                jConsole.WriteLine("Create");

                // Closes any open instruments menu before building a new one, so the scene holds
                // at most one.
                if (Globals.instrumentsMenu != null)
                {
                    Globals.instrumentsMenu.close(ref Globals.playInfo.UIScene);
                    Globals.instrumentsMenu = null;
                }

                Globals.instrumentsMenu = new InstrumentsMenu(ref Globals.playInfo.UIScene, "Instruments", "INST1",
                    new UIColor(1f, 0f, 0f, 1f), 0, 0, (int)(Globals.actualScreenWidth * 0.5f), (int)(Globals.actualScreenHeight * 1.0f), 0, 0, 100, (int)(Globals.actualScreenHeight * 1.0f));
            }
            else if (ti.widgetToProcess == tutorial.widget.instrumentSelect)
            {
                int index = Convert.ToInt32(ti.val[0]);
                double height = Convert.ToDouble(ti.val[1]);
                double scrollPanelPosRaw = Convert.ToDouble(ti.val[2]);
                // Scrolls so the chosen row's top lines up with the recorded scroll position. For
                // example, index 3, height 40 and recorded position 50 give rowTop 120, a delta of
                // 70, and Move(-70). Requires the instruments menu to be open.
                double rowTop = (index * height);
                double scrollDelta = rowTop - scrollPanelPosRaw;

                jConsole.WriteLine("Scroll panel:" + scrollDelta);
                Globals.instrumentsMenu.listPanel.Move((float)-scrollDelta);

                MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
                mi.instrument = index;

            }
            else if (ti.widgetToProcess == tutorial.widget.closeInstMenu)
            {
                jConsole.WriteLine("closeinst");
                // close
                if (Globals.instrumentsMenu != null)
                {
                    jConsole.WriteLine("Close");
                    Globals.instrumentsMenu.close(ref Globals.playInfo.UIScene);
                    Globals.instrumentsMenu = null;
                }
            }
            else if (ti.widgetToProcess == tutorial.widget.echoButton)
            {
                jConsole.WriteLine("Create");

                // Closes any open effects menu before building a new one, so the scene holds at
                // most one.
                if (Globals.effectsMenu != null)
                {
                    Globals.effectsMenu.close(ref Globals.playInfo.UIScene);
                    Globals.effectsMenu = null;
                }

                Globals.effectsMenu = new EffectsMenu(ref Globals.playInfo.UIScene, "Effects", "EFFECTS",
                    new UIColor(1f, 0f, 0f, 1f), 0, 0, 320, (int)(Globals.actualScreenHeight * 1.0f), 0, 0, 100, (int)(Globals.actualScreenHeight * 1.0f));
            }
            else if (ti.widgetToProcess == tutorial.widget.echoSelect)
            {
                int index = Convert.ToInt32(ti.val[0]);
                double height = Convert.ToDouble(ti.val[1]);
                double scrollPanelPosRaw = Convert.ToDouble(ti.val[2]);
                // Uses the same scroll arithmetic as instrumentSelect, applied to the effects
                // list, and requires the effects menu to be open.
                double rowTop = (index * height);
                double scrollDelta = rowTop - scrollPanelPosRaw;

                jConsole.WriteLine("Scroll panel:" + scrollDelta);
                Globals.effectsMenu.listPanel.Move((float)-scrollDelta);

                MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
                mi.FXType = index;

            }
            else if (ti.widgetToProcess == tutorial.widget.closeEchoMenu)
            {
                jConsole.WriteLine("close1");
                // close
                if (Globals.effectsMenu != null)
                {
                    jConsole.WriteLine("Close");
                    Globals.effectsMenu.close(ref Globals.playInfo.UIScene);
                    Globals.effectsMenu = null;
                }
            }
			
        }
		
        public static void addFlash(float x, float y, float lengthMS, float startMs)
        {
            tutorialScreenFlash tsf = new tutorialScreenFlash();
            tsf.xPos = x;
            tsf.yPos = y;
            // The flash lives half the requested length. Its start time is taken from the global
            // stopwatch, so flashes age in real time even when the replay timer is not running.
            tsf.lengthMs = lengthMS/2;
            tsf.startMs = Globals.playInfo.stopwatch.ElapsedMilliseconds;
            tutorialScreenFlashList.Add(tsf);
        }

        public static void processFlashList()
        {
            // Decrementing i after RemoveAt makes the next pass read the item that moved into this
            // slot, so no flash is skipped.
            for (int i = 0; i < tutorialScreenFlashList.Count; i++)
            {
                tutorialScreenFlash tf = tutorialScreenFlashList[i];
                float elapsedMs = Globals.playInfo.stopwatch.ElapsedMilliseconds - tf.startMs ;
                if (elapsedMs > tf.lengthMs)
                {
                    tutorialScreenFlashList.RemoveAt(i);
                    i--;
                    continue;
                }

                // The longer it has been alive, the larger and fainter the flash
                float scaleFactor = elapsedMs / tf.lengthMs;

                // Grows from 0 to 150 pixels and stays centred on the point. For example,
                // scaleFactor 0.5 gives a 75 x 75 circle at xPos - 37.5.
                float w = scaleFactor * 150;
                float h = scaleFactor * 150;

                float x = tf.xPos-w/2;
                float y = tf.yPos - h/2;

                // Green and blue fall from 1 to 0, so the circle goes from white to red, while
                // alpha falls only from 1 to 0.75.
                float redGreen = 1.0f * (1 - scaleFactor);
                Globals.playInfo.spriteSheets[4].addSprite("Circle3", (int)x, (int)y, (uint)w, (uint)h, new UIColor(1, redGreen, redGreen, 1 - scaleFactor / 4), 0);

            }
        }
		
        /// <summary>
        /// Returns 0 when not recording and -1 if the previous entry is still open. Otherwise it
        /// appends a new entry and returns count, which is that entry's index if every earlier
        /// entry was finished.
        /// </summary>
        public static int createEntry(float xpos, float ypos, string widgetToProcess, string startAction)
        {
            if (createTutorial == false) return 0;
            if (createFlag == true)
            {
                jConsole.WriteLine("ERROR - Haven't finished creating previous entry!");
                return -1;
            }
            long ElapsedMilliseconds = tTimer.ElapsedMilliseconds;
            tutorialInfo ti = new tutorialInfo();
            ti.init(widgetToProcess, startAction, xpos, ypos, ElapsedMilliseconds);
            tInfo.tList.Add(ti);
            createFlag = true;
            return count;
        }
        /// <summary>
        /// Appends val only when index is exactly the next free slot. With two values stored, index
        /// 2 appends, while index 1 or index 3 is ignored, so existing values are never
        /// overwritten.
        /// </summary>
        public static void modifyValue(float val, int index)
        {
            if (createTutorial == false) return;
            if (createFlag == true)
            {
                if (index > tInfo.tList[count].val.Count)
                {
                    return;
                }
                else if (index == tInfo.tList[count].val.Count)
                {
                    addValue(val);
                }
            }
        }
        public static void addValue(float val)
        {
            // Val is a list of optional variables used to paint a picture of widget - e.g. noteOn - what note? 
            if (createTutorial == false) return;
            if (createFlag == true)
            {
                tInfo.tList[count].val.Add(val);
            }
        }
        public static void setWidget(string widgetToProcess)
        {
            if (createTutorial == false) return;
            if (createFlag == true)
            {
                tInfo.tList[count].widgetToProcess = widgetToProcess;
            }
        }
        public static void setEndXY(float xpos, float ypos)
        {
            if (createTutorial == false) return;
            if (createFlag == true)
            {
                tInfo.tList[count].xEndPos = xpos;
                tInfo.tList[count].yEndPos = ypos;
            }
        }
        /// <summary>
        /// Writes tList[count] without checking recording state, so an open entry must exist at
        /// count.
        /// </summary>
        public static void setLength(float len)
        {
            tInfo.tList[count].lengthTimeMs = len;
        }
        public static void finishEntry(string endAction, float len)
        {
            if (createTutorial == false) return;
            if (createFlag == true)
            {

                tInfo.tList[count].endAction = endAction;
                tInfo.tList[count].lengthTimeMs = len;
                if (tInfo.tList[count].lengthTimeMs < 0) // endtime before start time
                {
                    jConsole.WriteLine("ERROR");
                }
                // In test mode the start time is replaced with the finish time, leaving the
                // recorded length unchanged.
                if( testMode == true)
                {
                    tInfo.tList[count].startTimeMs = tTimer.ElapsedMilliseconds;
                }
                // State 0 makes the entry ready for replay. init leaves it at -1 while it is being
                // built.
                tInfo.tList[count].state = 0;
                jConsole.WriteLine(tInfo.tList[count].startTimeMs + ": " + tInfo.tList[count].widgetToProcess + " - " + tInfo.tList[count].startAction);
                // Advancing count here moves tList[count] to the slot the next createEntry will
                // fill.
                count++;
                createFlag = false;
            }
        }
        /// <summary>
        /// Length is now minus the entry's start. For example, a start of 1200 and a current time
        /// of 1650 give 450 ms. Reads tList[count], so an entry must be open.
        /// </summary>
        public static void finishEntry(string endAction)
        {
            if (createTutorial == false) return;
            long ElapsedMilliseconds = tTimer.ElapsedMilliseconds;
            long startTime = tInfo.tList[count].startTimeMs;
            finishEntry(endAction, ElapsedMilliseconds - startTime);
        }
		
        public static void saveXML(string fileName, string title, string info)
        {
            if (createTutorial == false) return;

            tInfo.title = title;
            tInfo.info = info;
            // Entry states are reset so the saved file starts each entry in the waiting state.
            for (int i = 0; i < tInfo.tList.Count; i++)
            {
                tInfo.tList[i].state = 0;
            }
            string txt = serializeToXML( fileName);
            jConsole.WriteLine("saving: " + fileName);
            System.IO.File.WriteAllText(fileName, txt);
        }

        /// <summary>
        /// Serializes the current tInfo in memory and returns the XML text. saveXML writes that
        /// text to disk.
        /// </summary>
        public static string serializeToXML( string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(tutorialInfoList));
            StringBuilder output = new StringBuilder();

            using (StringWriter sww = new StringWriter(output))
            {
                serializer.Serialize(sww, tInfo);
                string xmlString = output.ToString();
                jConsole.WriteLine("text:" + xmlString);
                return xmlString;
            }

        }
        public static tutorialInfoList deSerializeXML(string fileName)
        {

            // A read failure is thrown to the caller, because only the parse below is inside the
            // try.
            string text = System.IO.File.ReadAllText(fileName);

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(tutorialInfoList));
                tutorialInfoList newClassStored = (tutorialInfoList)serializer.Deserialize(new StringReader(text));
                // On success the loaded list replaces tInfo. On a parse error, null is returned
                // and tInfo is left unchanged.
                tInfo = newClassStored;
                
                return newClassStored;

            }
            catch (Exception e)
            {
                jConsole.WriteLine("ZK Catch:" + e.Message);
                return null;
            }
        }
    }
}
