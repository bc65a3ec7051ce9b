/*
 * Moves a ratio from a source value to a destination value over a set number of milliseconds,
 * timed by the shared playback stopwatch. An initialise overload records the start time and the
 * endpoints, then update is called repeatedly to advance fadeRatio along a squared, ease-in curve.
 * Update returns true, and sets status, once the destination is reached.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{
    public class faderClass
    {
        // this fades stuff
        // in terms of ratios.

        public faderClass()
        {
            fadeRatio = 1.0f;
            fadeSourceRatio = 1.0f;
            fadeDestRatio = 1.0f;
            fadeTime = 1000.0f;
            fadeTimeDest = 1000.0f;
            fadeInitialTimeMS = 0;
            fadeTimeRatio = 1.0f;
            status= true;
            
        }
        public float fadeRatio=1.0f;
        public float fadeSourceRatio = 1.0f;
        public float fadeDestRatio = 1.0f;
        public float fadeTime = 1000.0f;
        public float fadeTimeDest = 1000.0f;
        public long fadeInitialTimeMS;
        public float fadeTimeRatio = 1.0f;
        public bool status;
        public bool update()
        {
            // Exact float comparison: once the ratio sits at the destination, the fade is finished
            // and the clock is not read.
            if(fadeRatio ==fadeDestRatio)
            {
                fadeTimeRatio = 1.0f;
                status = true;                
                return true;
            }
            fadeTime = Globals.playInfo.stopwatch.ElapsedMilliseconds - fadeInitialTimeMS;
            // Clamps an overrun so fadeRatio lands exactly on the destination, which lets later
            // calls stop at the check above.
            if (fadeTime > fadeTimeDest)
            {
                fadeTime = fadeTimeDest;
                fadeRatio = fadeDestRatio;
                fadeTimeRatio =1.0f;
                status = true;
                
                return true;
            }
            fadeTimeRatio = fadeTime / fadeTimeDest;
           
            // Squaring gives ease-in: at 500 of 1000 ms, fading from 0 to 1, the time ratio 0.5
            // becomes 0.25, so fadeRatio is 0.25.
            fadeTimeRatio = fadeTimeRatio * fadeTimeRatio;
            fadeRatio = fadeTimeRatio * fadeDestRatio + (1 - fadeTimeRatio) * fadeSourceRatio;
            status = false;
            return false;
        }
        public void initialise(float destFade, long destTime)
        {
            fadeInitialTimeMS = Globals.playInfo.stopwatch.ElapsedMilliseconds;
            fadeDestRatio = destFade;
            fadeTimeDest = destTime;
            fadeTime = 0;
            // Starts from the current ratio, so a fade redirected mid-way does not jump.
            fadeSourceRatio = fadeRatio;
            status = false;
           
        }
        public void initialise(float sourceFade, float destFade, long destTime)
        {
            
            fadeInitialTimeMS = Globals.playInfo.stopwatch.ElapsedMilliseconds;
            fadeDestRatio = destFade;
            fadeTimeDest = destTime;
            fadeTime = 0;
            fadeSourceRatio = sourceFade;
            // Snaps the ratio to sourceFade before the fade begins.
            fadeRatio = fadeSourceRatio;
            status = false;
        }
        
    }
}
