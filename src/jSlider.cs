/*
 * Implements a vertical slider drawn with sprites and driven by raw touches. The constructor and
 * setYPos map a value to a handle offset. update walks the frame's touch list to start, drag and
 * end an edit by one captured finger. draw emits the frame, the gradient fill, the mask, the label
 * and the indicator, all sized by that offset. The offset runs from 0 to h2, measured upward from
 * the bottom of the touchable track that starts at y2. While a finger is editing, update empties
 * the shared touch list and reports press and release values to tutorial.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace MusicMatrix
{
	public class jSlider {
		/// <summary>
		/// The track starts 8 units below y and is 52 shorter than h. For example, h = 300 gives h2
		/// = 248.
		/// </summary>
		public int x = 0; public int y = 0; public int w = 0; public int h = 0; public int h2 = 0; public int y2 = 0; public float min = 0; public float max = 0; public float current = 0;
		public int handleYPos = 0;
		public bool editing = false;
		public int fingerID = 0;
		
		public string widgetType;
		
		private int pX = 0;
		private int pY = 0;
		
		public jSlider(int xp, int yp, int ww, int hh, float minVal, float maxVal, float currentVal) {
			x = xp;	y = yp; y2 = yp + 8; w = ww;
			h = hh; h2 = hh - (52); min = minVal; max = maxVal;
			editing = false;
			fingerID = 0;
			setYPos(currentVal);
		}
		/// <summary>
		/// Linear map into 0..h2 with no clamping. For min 50, max 200, h2 248 and a value of 125:
		/// (75/150)*248 = 124.
		/// </summary>
		public void setYPos(float currentVal) {
			current = currentVal;
			float  range = max-min;
			float posY = current-min;
			posY /= range;
			posY *= h2;
			handleYPos = (int)posY;
		}
		public void draw(PlaybackInfo playInfo, string name) {
			// The fill sprite grows up from the track bottom: it sits at y2 + (h2 - handleYPos)
			// and is handleYPos tall. The inverted fraction goes to addSpriteResize with it.
			float handleYPosPercent = (float)handleYPos/h2;
			// Only the name "TEMPO_TextEng" selects the tempo artwork and the magenta indicator.
			// Every other name gets the pitch artwork, a palette.cell[0] frame and a green
			// indicator.
			if (name == "TEMPO_TextEng") {
				handleYPosPercent = 1.0f-handleYPosPercent;
				playInfo.spriteSheets[0].addSprite("TEMPOFrame", x, y, (uint)w, (uint)h, palette.white, 0.0f);
				playInfo.spriteSheets[1].addSpriteResize("TGrad2", x, y2+(h2-handleYPos), (uint)w, (uint)handleYPos, 0.0f, 1.0f, handleYPosPercent, 1.0f, new UIColor(1,1,1,1), 0.0f);
				
				UIColor blk = new UIColor(0,0,0,1);
				playInfo.spriteSheets[3].addSprite("TEMPOMASK", x, y, (uint)w, (uint)h, blk, 0.0f);
				
				playInfo.spriteSheets[4].addSprite(name, x+(int)(w*0.1f), y+(h-64), (uint)(w*0.8f), 20u, palette.white, 0.0f);

				
				float x1 = x + w*0.13f;
				float y1 = y + h*0.89f;
				float indicatorSize = w*0.32f;
				
				playInfo.spriteSheets[1].addSprite("dial_indicator", (int)x1, (int)y1, (uint)indicatorSize, (uint)indicatorSize, new UIColor(1,0,1,1), 0.0f);
			} else {
				handleYPosPercent = 1.0f-handleYPosPercent;
				playInfo.spriteSheets[0].addSprite("PITCH-frame", x, y, (uint)w, (uint)h, palette.cell[0], 0.0f);
				playInfo.spriteSheets[1].addSpriteResize("pGrad2", x, y2+(h2-handleYPos), (uint)w, (uint)handleYPos, 0.0f, 1.0f, handleYPosPercent, 1.0f, new UIColor(1,1,1,1), 0.0f);
				UIColor blk = new UIColor(0,0,0,1);
				playInfo.spriteSheets[3].addSprite("PITCHMASK", x, y, (uint)w, (uint)h, blk, 0.0f);
				playInfo.spriteSheets[4].addSprite(name, x+(int)(w*0.1f), y+(h-64), (uint)(w*0.8f), 20u, palette.white, 0.0f);
				
				float x1 = x + w*0.11f;
				float y1 = y + h*0.79f;
				float indicatorSize = w*0.35f;
				playInfo.spriteSheets[1].addSprite("dial_indicator", (int)x1, (int)y1, (uint)indicatorSize, (uint)indicatorSize, new UIColor(0.2f,1,0,1), 0.0f);

			}
		}
		
		public bool update(PlaybackInfo playInfo) {
			int oldHandleYPos = handleYPos;
			foreach (TouchData touch in playInfo.touchDataList) {
				// Touch coordinates are centred on zero, so adding 0.5 and scaling by the design
				// size gives design units. For example, X = 0 with a screenWidth of 960 gives 480.
				pX = (int)((touch.X+0.5f)*Globals.screenWidth);
				pY = (int)((touch.Y+0.5f)*Globals.screenHeight);
				
				// Only a Down inside the track captures the finger ID and starts editing. A Down
				// outside it changes nothing.
				if (touch.Status == TouchStatus.Down) {
					if (pX >= x && pX < x+w && pY >= y2 && pY < y2+h2) {
						fingerID = touch.ID;
						editing = true;
						jConsole.WriteLine("Editing=true");
						tutorial.createEntry(pX, pY, widgetType, tutorial.action.press);
						tutorial.addValue(this.current);
					}
				} else if (touch.Status == TouchStatus.Up) {
					// A release by the captured finger ends the edit and returns false at once, so
					// the remaining touches and the change check are skipped for this frame.
					if (touch.ID == fingerID) {
						if (editing == true) {
							jConsole.WriteLine("END");
							
							tutorial.addValue(this.current);
							tutorial.finishEntry(tutorial.action.release);
						}
						editing = false;
						fingerID = 0;
						return false;
					}
				} else if (touch.Status == TouchStatus.Move) {
					if (touch.ID == fingerID) {
						if (editing == true) {
							// The offset is measured up from the track bottom and clamped to
							// 0..h2. For example, with y2 108, h2 248 and pY 200: 356 - 200 = 156,
							// which is 0.629 of the track, so current = min + 0.629*(max - min).
							int yPos = (y2+h2)-pY;
							if (yPos > h2) {
								yPos = h2;
							} else if (yPos < 0) {
								yPos = 0;
							}
							float percent = yPos;
							percent /= h2;
							current = min + ((max-min)*percent);
							handleYPos = yPos;
						}
					}
				}
			}
			if (editing == true) {
				// Clearing the shared list here keeps later touch consumers from acting on the
				// finger this slider owns.
				Globals.playInfo.touchDataList.Clear();
			}
			// Returns true only when the handle moved this frame. Before that, it passes the last
			// touch position to tutorial.
			if (oldHandleYPos != handleYPos) {
				tutorial.setEndXY(pX, pY);
				
				return true;
			}
			return false;
		}
	}
}
