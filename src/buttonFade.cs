/*
 * Runs short-lived "press" effects for sprites. addSprite looks up a named sprite in one of the
 * shared sprite sheets and queues it, stamped with the current stopwatch time. update is called
 * once per frame. It drops each entry whose length has run out, and for every other entry it fades
 * the alpha from 1 toward 0 and grows the rectangle about its centre before submitting the sprite
 * to its sheet. init must run first because it creates the list, and it also resets mask to zero.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Environment;



namespace MusicMatrix
{
    /// <summary>
    /// x, y, w and h are recomputed every frame from the values fixed at creation (ox, oy, ow, oh),
    /// so the growth never compounds from one frame to the next.
    /// </summary>
    public class buttonFadeInfo
    {
        public int x;
        public int ox;
        public int y;
        public int oy;
        public int w;
        public int ow;
        public int h;
        public int oh;
        public float alpha;

        public float startMs;
        public float lengthMs;
        public float currentMs;

        public int spriteSheetNumber;
        public int spriteIndex;

        public UIColor colr;

        public float rot;

        public buttonFadeInfo(int i, int s, int sx, int sy, int sw, int sh, UIColor c, float len, float rotateVal)
        {
            ox = sx; x = sx;
            y = sy; oy = sy;
            w = sw; ow = sw;
            h = sh; oh = sh;

            colr = c;

            lengthMs = len;

            spriteIndex = i;
            spriteSheetNumber = s;

            // The fade clock starts at construction, so the effect begins on the frame the sprite
            // is added.
            startMs = Globals.playInfo.stopwatch.ElapsedMilliseconds;
            currentMs = 0;

            rot = rotateVal;

        }

    }

 
   
    public static class buttonFade
    {
        public static int mask;

        public static List<buttonFadeInfo> buttonList;

        public static int mask_stopButton = 0x01;
        public static int mask_menuButton = 0x02;
        public static int mask_loopButton = 0x04;
        public static int mask_modeButton = 0x08;
        public static int mask_voiceButton = 0x010;
        public static int mask_echoButton = 0x020;
        public static int mask_playCell = 0x040;
        public static int mask_stopCell = 0x080;
        public static int mask_playButton = 0x100;
        public static int mask_backButton = 0x200;

        public static void init()
        {
            buttonList = new List<buttonFadeInfo>();
            buttonFade.mask = 0;
        }

        public static bool addSprite(int spriteSheet, String name, int x, int y, uint  w, uint h, UIColor colr, float lengthMs, float rotateVal)
        {

            int index = Globals.playInfo.spriteSheets[spriteSheet].getSpriteIndex(name);

            // An unknown name gives a negative index, and nothing is queued in that case.
            if (index < 0)
            {
                return false;

            }

            buttonFadeInfo fadeInfo = new buttonFadeInfo(index, spriteSheet, x, y, (int)w, (int)h, colr, lengthMs, rotateVal);
            buttonList.Add(fadeInfo);
            return true;
        }

        /// <summary>
        /// Updates the currently visible buttons that are fading out when pressed
        /// </summary>
        public static void update()
        {
            for (int i = 0; i < buttonList.Count; i++)
            {
                // Elapsed time is measured from the shared stopwatch rather than summed per frame,
                // so the fade length holds in wall-clock time at any frame rate.
                float elapsedTime = Globals.playInfo.stopwatch.ElapsedMilliseconds - buttonList[i].startMs;

                // With a lengthMs of zero or less the entry is removed at once, so the division
                // below never sees a zero length.
                if (elapsedTime >= buttonList[i].lengthMs)
                {
                    buttonList.RemoveAt(i);
                    // RemoveAt shifts the later entries down, so i is stepped back to re-examine
                    // the element that moved into this slot.
                    i--;
                }
                else
                {
                    buttonFadeInfo fadeInfo = buttonList[i];
                    // frac runs from 0 up to just under 1. For example, with lengthMs 500 and
                    // elapsed 250, frac is 0.5, alpha becomes 0.5, x = ox - 20 and w = ow + 40, so
                    // the sprite grows 20 px on each side and stays centred.
                    float frac = elapsedTime / fadeInfo.lengthMs;

                    fadeInfo.colr.A = 1.0f - frac;
                     // Expand slightly as fades

                    fadeInfo.x = fadeInfo.ox - (int)(40.0f * frac);
                    fadeInfo.y = fadeInfo.oy - (int)(40.0f * frac);
                    fadeInfo.w = fadeInfo.ow + (int)(80.0f * frac);
                    fadeInfo.h = fadeInfo.oh + (int)(80.0f * frac);

                    // No rotation
                    fadeInfo.rot = 0.0f;

                    // The last argument is always zero because rot was just cleared, so the
                    // rotateVal given at creation never turns the sprite here.
                    Globals.playInfo.spriteSheets[fadeInfo.spriteSheetNumber].addSpriteUsingIndex(fadeInfo.spriteIndex, fadeInfo.x, fadeInfo.y, (uint)fadeInfo.w, (uint)fadeInfo.h, 0, 1.0f, 0, 1.0f, fadeInfo.colr, frac * fadeInfo.rot);

                }
            }


        }

    }

}
