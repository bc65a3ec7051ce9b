/*
 * Derives, once in the constructor, several layout rectangles for a button from one rectangle
 * given in design units. The b values are converted to actual screen pixels with a type-dependent
 * offset. The s, i and t values stay in design units and are built from one another.
 * GetButtonState turns a button's Name into a draw color and consumes a "hit" mark as it does so.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.UI;


namespace MusicMatrix
{
	public class jButton {
		public float bX = 0; 
		public float bY = 0; 
		public float bW = 0; 
		public float bH = 0;
		
		public float sX = 0; 
		public float sY = 0; 
		public float sW = 0; 
		public float sH = 0;
		
		public float iX = 0;
		public float iY = 0;
		public float iW = 0;
		public float iH = 0;
		
		public float tX = 0;
		public float tY = 0;
		
		public jButton(int type, float x, float y, float w, float h) {			
		
				// Type 1 nudges x right by 5, type 3 keeps it, and every other type moves it left
				// by 12. For y, type 0 adds 15, type 1 adds 19 and the rest add nothing.
				if (type == 1) {
					bX = (x+5.0f)/Globals.screenWidth*Globals.actualScreenWidth;
				} else if (type == 3) {
					bX = (x-0.0f)/Globals.screenWidth*Globals.actualScreenWidth;	
				
				} else {
					bX =(x-12.0f)/Globals.screenWidth*Globals.actualScreenWidth;
				}
			
			if (type == 0) {
				bY = (y+15.0f)/Globals.screenHeight*Globals.actualScreenHeight;
			} else if (type == 1) {
				bY = (y+19.0f)/Globals.screenHeight*Globals.actualScreenHeight;
			} else {
				bY = y/Globals.screenHeight*Globals.actualScreenHeight;
			}
			
			
			bW = w*((float)Globals.actualScreenWidth/Globals.screenWidth);
			bH = h*((float)Globals.actualScreenHeight/Globals.screenHeight);
			
			// For w = h = 100: sX = x - 22, sY = y - 4, sW = sH = 120, iX = sX + 4, iY = sY + 72,
			// iW = iH ≈ 30.8, tX = sX + 60 and tY = sY + 44.
			sX = x-22.0f*(w/100.0f);
			sY = y-4.0f*(h/100.0f);
			
			sW = w*1.2f;
			sH = h*1.2f;
			
			
			iX = sX + 4.0f*(w/100.0f);
			iY = sY + 72.0f*(h/100.0f);
			
			iW = sW/3.9f;
			iH = iW;
			
			tY = sY+(sH/2.0f)-16.0f;
			
			tX = sX+(sW/2.0f);
		}
			
		/// <summary>
		/// Returns opaque white for a button named "hit" and renames it "miss", so a hit shows for
		/// one call only. Any other name gives palette.dial.
		/// </summary>
		public UIColor GetButtonState(Button imageButton)
		{
			UIColor retval;
			if (imageButton.Name == "hit")
			{
				retval = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
				imageButton.Name = "miss";
			}
			else
			{
				retval = palette.dial;
			}
			return retval;
		}
		
	}
	
}
