/*
 * Holds the matrix screen's layout and resets its editing state. matrixDisplayInfo.init places a
 * 640-wide area centred across the screen, and all zoom points start at the screen centre. reset
 * clears touch and edit state, builds the transpose slider from the matrix being edited, and moves
 * the shared text objects from the palette scene to the matrix scene.
 */
using System.Collections.Generic;


using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Input;

namespace MusicMatrix
{
	public static class matrixDisplayInfo
	{
		public static uint xPos;
		public static uint yPos;
		public static uint width;
		public static uint height;
		public static int zoomDestPosX, zoomDestPosY;
		public static int zoomSourcePosX, zoomSourcePosY;
		public static int zoomCurrentPosX, zoomCurrentPosY;

		public static List<jButton> matrixButtonList;
		public static List<jSlider> sliderList;

		public static void init()
		{
			matrixButtonList = new List<jButton>();
			float x, y;
			float w = 640.0f;
			float h;

			// Left edge that centres the area; on a screen 960 wide, for example, this gives 160.
			float hh = (Globals.screenWidth - w)/2;

			x = hh;
			y = 0;
			h = Globals.screenHeight;

			zoomCurrentPosX = Globals.screenWidth  / 2;
			zoomCurrentPosY = Globals.screenHeight  / 2;
			zoomSourcePosX = zoomCurrentPosX;
			zoomSourcePosY = zoomCurrentPosY;
			zoomDestPosX = zoomCurrentPosX;
			zoomDestPosY = zoomCurrentPosY;

			yPos = (uint)y;
			xPos = (uint)x;
			width = (uint)w;
			height = (uint)h;
		}
	}


	public class matrixCellRGB
	{
		public float r,g,b;
		public float src_r, src_g, src_b;
		public float current_r, current_g, current_b;
	}

	public static class MatrixDisplay
	{
		/// <summary>
		/// Sets every edit cell number to -1 and clears each ready-to-edit flag, the touch-down
		/// count and the volume-edit flag.
		/// </summary>
		public static void resetTouch()
		{
			for(int i=0;i<PaletteDisplay.editCellNum.Length;i++)
			{
				PaletteDisplay.editCellNum[i]=-1;
			}
			for(int i=0;i<Globals.playInfo.readyToEditMatrix.Length;i++)
			{
				Globals.playInfo.readyToEditMatrix[i]= false;
			}
			PaletteDisplay.touchDownCount = 0;
			PaletteDisplay.editVolumesFlag = false;
		}


		public static void reset()
		{
			resetTouch();

			// Uses the selected matrix, editMatrixIndex, so that index must be valid in the cell list.
			MatrixInfo mi = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
			matrixDisplayInfo.sliderList = new List<jSlider>();

			jSlider pitch = new jSlider(Globals.screenWidth -100,2,100,200,-24,12,mi.transpose);
			pitch.widgetType = tutorial.widget.transposeSlider;
			matrixDisplayInfo.sliderList.Add(pitch);

			Globals.editType = Globals.EDIT_ONLY;
			Globals.playInfo.automationSwitch = false;



			// Each text object is removed from the palette scene before it is added to the matrix
			// scene.
			for(int i=0;i<Globals.textArray.Length;i++)
			{
				Globals.playInfo.paletteScene.RemoveChild(Globals.textArray[i],false);
				Globals.playInfo.matrixScene.AddChild(Globals.textArray[i],1);
			}
		}

		public static void init()
		{
			matrixDisplayInfo.init();

		}

    }
}
