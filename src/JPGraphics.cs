/*
 * Holds shared drawing helpers for the game: instrument tile colours, sprite tile picks from a
 * colour, screen scaling, and on-screen text. Text output uses a fixed pool, Globals.textArray,
 * with textCount as the next free slot. initText blanks the pool and restarts the count, and each
 * printf call fills one slot until the pool runs out. Positions are given with the origin at the
 * top left, and setCoords flips them so the origin is at the bottom left, as the labels expect.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace MusicMatrix
{
	public static class JPGraphics
	{
		public static Font JPFont_LettersSmall;
		public static Font JPFont_Letters;
		public static Font JPFont_Numbers;
		public static FontMap JPFontMap_Letters;
		public static FontMap JPFontMap_Numbers;
		
		
		private static int textCount;
		
		/// <summary>
		/// Copies the r, g, b fields of one instrument in one rack's bank into the three ref
		/// outputs. InstrumentsMenu uses this to tint list rows.
		/// </summary>
		public static void getTileColor(PlaybackInfo playInfo, int rack, int instrumentNum, ref float r, ref float g, ref float b)
		{
			r = playInfo.player.rackBankInfoList[rack].instrumentBankInfoList[instrumentNum].r;
			g = playInfo.player.rackBankInfoList[rack].instrumentBankInfoList[instrumentNum].g;
			b = playInfo.player.rackBankInfoList[rack].instrumentBankInfoList[instrumentNum].b;
		}
		
		/// <summary>
		/// Picks a tile in the sprite's tile grid from a colour. Each channel is multiplied by
		/// maxX, floored at 0 and truncated. The column is green*(maxX+1)+blue and the row is
		/// maxX-red. With maxX 7 and r, g, b of 1, 0.5, 0.25, this gives red 7, green 3, blue 1, so
		/// the tile is (3*8+1, 7-7) = (25, 0). Only negative products are clamped.
		/// </summary>
		public static void setColour(SpriteTile sprite, float r, float g, float b, float maxX)
		{
			float fR = maxX * r;
			if (fR < 0.0f) fR = 0.0f;
			
			float fG = maxX * g;
			if (fG < 0.0f) fG = 0.0f;
			
			float fB = maxX * b;
			if (fB < 0.0f) fB = 0.0f;
		
			int red = (int)fR;
			int green = (int)fG;
			int blue = (int)fB;
			
			green *= ((int)maxX+1);
			green += blue;
			red = ((int)maxX - red);
					
			sprite.TileIndex2D = new Vector2i(green, red);
			
		} //setColour
		

		/// <summary>
		/// Multiplies position and size by Globals.screenScaleX/Y and truncates toward zero. With a
		/// scale of 0.5, a w of 101 becomes 50.
		/// </summary>
		public static void scaleToScreen(ref int x, ref int y, ref uint w, ref uint h)
		{
			float fW = (float) w;
			float fH = (float) h;
			float fX = x;
			float fY = y;
	
			fW *= Globals.screenScaleX;
			fH *= Globals.screenScaleY;
			fX *= Globals.screenScaleX;
			fY *= Globals.screenScaleY;
	
			w = (uint) fW;
			h = (uint) fH;
			x = (int) fX;
			y = (int) fY;
		}

		/// <summary>
		/// Same scaling as the overload above, but w and h stay as unrounded floats; only x and y
		/// are truncated.
		/// </summary>
		public static void scaleToScreen(ref int x, ref int y, ref float w, ref float h)
		{
			float fX = x;
			float fY = y;
	
			w = w * Globals.screenScaleX;
			h = h * Globals.screenScaleY;
			fX *= Globals.screenScaleX;
			fY *= Globals.screenScaleY;
	
			x = (int) fX;
			y = (int) fY;
		}
	

		// passed in 0,0 is the top left of the screen, but OpenGL goes from bottom left, 
		// so we must modify the y value to make 0,0 back at the bottom left
		private static Vector2 setCoords(Vector2 v2, int yOff)
		{
			
			// .Y will give coordinates from bottom origin
			Vector2 v = new Vector2(v2.X, Globals.actualScreenHeight - yOff - v2.Y);
			// For example, with actualScreenHeight 544 and yOff 0, a y of 100 becomes 444.
			return v;
		}
		
		
		/// <summary>
		/// Builds a new label but does not add it to any scene; the caller must do that. y is moved
		/// one character height lower before the flip, and centerY takes half of that back. With
		/// CharWorldHeight 20 and y 100, the y before the flip is 120, or 110 when centred.
		/// </summary>
		public static Label addText(string s, int x, int y, bool centerY, float r, float g, float b)
		{
			// create the Label and set contents and position
			Label newLbl = new Label();
			newLbl.Text = s;
			int yy = y + (int)newLbl.CharWorldHeight;
			if (centerY)
				yy -= (int)newLbl.CharWorldHeight / 2;
			newLbl.Position = setCoords(new Vector2(x, yy), 0);
			newLbl.Color = new Vector4(r, g, b, 1.0f);
			return newLbl;
		} //addText
	

		/// <summary>
		/// Loads the letters font at sizes 24 and 18 and the numbers font at size 24 from
		/// Globals.LoadRootFolder. The two FontMap fields are not set here.
		/// </summary>
		public static void initFont()
		{
			JPFont_Letters = new Font(Globals.LoadRootFolder + "FinalGraphics/letters.ttf", 24, FontStyle.Regular);
			JPFont_LettersSmall = new Font(Globals.LoadRootFolder + "FinalGraphics/letters.ttf", 18, FontStyle.Regular);
			JPFont_Numbers = new Font(Globals.LoadRootFolder + "FinalGraphics/numbers.ttf", 24, FontStyle.Regular);
		}

		/// <summary>
		/// Must run before each new batch of printf calls, because printf only moves forward
		/// through the pool and stops once every slot is used.
		/// </summary>
		public static void initText()
		{
			for (int i = 0; i < Globals.textArray.Length; i++)
			{
				Globals.textArray[i].Text = "";
			}
			
			textCount = 0;
		}

		/// <summary>
		/// Places text in the next free pool label in white with the letters font map. x and y are
		/// scaled by screenScale before positioning, so with a scale of 2, (10, 20) becomes (20,
		/// 40). When the pool is full, the text is dropped and an error line is logged.
		/// </summary>
		public static void printf(int x, int y, string s)
		{
			if (textCount >= Globals.textArray.Length)
			{
				jConsole.WriteLine("printf ERROR!! Out of space");
				return;
			}
			
			float fX = x * Globals.screenScaleX;
			float fY = y * Globals.screenScaleY;
		
			Globals.textArray[textCount].FontMap = JPFontMap_Letters;
			Globals.textArray[textCount].Text = s;
			Globals.textArray[textCount].Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
			
			setTextPos(Globals.textArray[textCount], (int)fX, (int)fY, false);
			
			textCount++;
		}

		/// <summary>
		/// Same as the white printf, but with a caller-chosen colour.
		/// </summary>
		public static void printf(int x, int y, string s, 
			float r, float g, float b)
		{
			if (textCount >= Globals.textArray.Length)
			{
				jConsole.WriteLine("printf ERROR!! Out of space");
				return;
			}
			
			float fX = x * Globals.screenScaleX;
			float fY = y * Globals.screenScaleY;
		
			Globals.textArray[textCount].FontMap = JPFontMap_Letters;
			Globals.textArray[textCount].Text = s;
			Globals.textArray[textCount].Color = new Vector4(r, g, b, 1.0f);
			
			setTextPos(Globals.textArray[textCount], (int)fX, (int)fY, false);
			
			textCount++;
		}
		
		
		/// <summary>
		/// Same as the coloured printf, but also with a caller-chosen font map.
		/// </summary>
		public static void printf(int x, int y, string s, 
			float r, float g, float b, FontMap fm)
		{
			if (textCount >= Globals.textArray.Length)
			{
				jConsole.WriteLine("printf ERROR!! Out of space");
				return;
			}
			
			float fX = x * Globals.screenScaleX;
			float fY = y * Globals.screenScaleY;
		
			Globals.textArray[textCount].FontMap = fm;
			Globals.textArray[textCount].Text = s;
			Globals.textArray[textCount].Color = new Vector4(r, g, b, 1.0f);
			
			setTextPos(Globals.textArray[textCount], (int)fX, (int)fY, false);
			
			textCount++;
		}
		
		
		// Used when a status message is inside a panel that won't pass through the screen scale conversion above
		public static void setTextPos(Label t, int x, int y, bool centerY)
		{
			// Applies the same one-character-height shift and optional centring as addText, but
			// moves an existing label.
			int yy = y + (int)t.CharWorldHeight;
			if (centerY)
				yy -= (int)t.CharWorldHeight / 2;
			t.Position = setCoords(new Vector2(x, yy), 0);
		}
		
	} // class JPGraphics
} // namespace
