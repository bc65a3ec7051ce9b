/*
 * Sets up the shared layout for the palette view: a central visual area 70% of the screen width,
 * centred, and full screen height. It also creates a tempo slider seeded from the saved BPM and
 * sets all zoom positions to the screen centre.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace MusicMatrix
{
	public static class paletteDisplayInfo
	{
		public static uint  xPos,yPos;
		public static uint width,height;
		
		public static int        zoomDestPosX, zoomDestPosY ,zoomSourcePosX,zoomSourcePosY,zoomCurrentPosX,zoomCurrentPosY;

		public static List<jButton>      paletteButtonList;

		public static List<jSlider>      sliderList;

		public static void init()
		{

       		int visualWidth, visualHeight,visualX,visualY;
			
			float scale = 0.7f ;
			// With a scale of 0.7 the offset is 0.15, so a screen 960 wide gives a visual area 672
			// wide starting at x 144.
			float offset = (1.0f - scale) /2.0f ;
			
			paletteButtonList = new List<jButton>() ;
			sliderList        = new List<jSlider>() ;
			
			jSlider tempoSlider = new jSlider(Globals.screenWidth - 115,0,100,350,50.0f,200.0f,Globals.playInfo.dataToSave.livePlay.BPM);
			tempoSlider.widgetType = tutorial.widget.tempoSlider ;
			
			sliderList.Add(tempoSlider);

			visualWidth  = (int) (Globals.screenWidth * scale );
			visualHeight = Globals.screenHeight ;

			visualX  = (int) (Globals.screenWidth * offset );
			visualY = 0 ;

			zoomCurrentPosX = Globals.screenWidth / 2 ;
			zoomCurrentPosY = Globals.screenHeight / 2 ;
			
			// Source, destination and current zoom positions all start equal, so no zoom movement
			// is pending after init.
			zoomSourcePosX = zoomCurrentPosX;
			zoomSourcePosY = zoomCurrentPosY;
			zoomDestPosX   = zoomCurrentPosX;
			zoomDestPosY   = zoomCurrentPosY;
			
			yPos= (uint) visualY;
			xPos = (uint) visualX ;
			
			width = (uint) visualWidth;
			height = (uint) visualHeight;
			
		}
		

		
		}
		
		
}
