/*
 * Builds the shared UI colour set for a skin; only skin 0 is handled, and any other value leaves
 * every colour field unassigned.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Env = Sce.PlayStation.Core.Environment;


namespace MusicMatrix
{
	public static class palette
	{
		public static UIColor[] cell;
		public static UIColor dial;
		public static UIColor text;
		
		public static UIColor red;
		public static UIColor white;
		public static UIColor cyan;
		public static UIColor black;
		public static UIColor gcolr;
		
		public static void init(int skin)
		{
			if (skin == 0) {
				// Four cell colours given as 0–255 values divided into the 0–1 range; slots 0 and
				// 1 hold the same teal.
				cell = new UIColor[4];
				
				cell[0] = new UIColor (142f/255f,196f/255f,191f/255f,1.0f);
				cell[1] = new UIColor (142f/255f,196f/255f,191f/255f,1.0f);//teal
				cell[2] = new UIColor (196f/255f, 142f/255f,191f/255f,1.0f);//pink
				cell[3] = new UIColor (191f/255f,196f/255f,142f/255f,1.0f);
	
				dial = new UIColor (142f/255f,196f/255f,191f/255f,1.0f);
				
				text = new UIColor (1.0f,1.0f,1.0f,1.0f);
				
				red		= new UIColor (1.0f	, 0.0f, 0.0f, 1.0f);
				black	= new UIColor (0.0f	, 0.0f, 0.0f, 1.0f);
				white = new UIColor (1.0f	, 1.0f, 1.0f, 1.0f);
				cyan	= new UIColor (0.0f	, 0.7f, 0.8f, 1.0f);
				// White at 0.8 alpha, the only translucent colour set here.
				gcolr	= new UIColor (1.0f	, 1.0f, 1.0f, 0.8f);
			}
		}
	}
}
