/*
 * Wraps a UI Button that the constructor creates at the given position and size, with empty text
 * and a white filter, and appends to the scene's root widget. The other methods change its text,
 * tint or touch handler later.
 */
using System;
using Sce.PlayStation.Core;

using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{
	public class jSampleButton2 {

		public Button imageButton;
		
		public uint ID;
		
		public jSampleButton2(int xp, int yp, int wdt, int hgt, ref Scene UIScene)
		{
		
			imageButton = new Button();
		
			ID = 0;
		
			// Width and height pass through uint before becoming floats, so only non-negative
			// sizes keep their value.
			uint a = (uint)wdt;
			uint b = (uint)hgt;
		
			imageButton.Text = "";


			imageButton.X = xp;
			imageButton.Y = yp;
			
			imageButton.Width = (float)a;
			imageButton.Height = (float)b;
			
			imageButton.BackgroundFilterColor = new UIColor(1,1,1,1);
			
			
			UIScene.RootWidget.AddChildLast(imageButton);
		}
		
		public void SetText(string t) {
			imageButton.Text = t;
		}

		
		public void setColor(float rr, float gg, float bb) {
			imageButton.BackgroundFilterColor = new UIColor(rr, gg, bb, 1);
		}
		
		public void setCallback(EventHandler<TouchEventArgs> ev) {
			// Each call adds another handler. Handlers added earlier stay subscribed, so every one
			// of them runs on a press.
			imageButton.ButtonAction += new EventHandler<TouchEventArgs>(ev.Invoke);
		}
	}
}
