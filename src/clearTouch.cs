/*
 * Offers a static touch handler that, once attached to a UI button's action event, empties the
 * shared touch list in Globals.playInfo whenever that button fires.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{
	public static class clearTouch {
	
		// add to: UI.Button.ButtonAction += clearTouch.buttonReceive;
		public static void buttonReceive(Object sender, TouchEventArgs e)
		{
			Globals.playInfo.touchDataList.Clear();
		}
	}
}
