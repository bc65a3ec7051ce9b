using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace MusicMatrix
{
	public static class PaletteDisplay
	{
		
		public static int[] editCellNum ;

		
		public static int touchDownCount = 0 ;
		
		public static bool editVolumesFlag = false;
		public static bool toggleVolume = false;
		public static void init()
		{
			paletteDisplayInfo.init();
			
			// One slot per finger ID. -1 marks a finger as not editing a cell.
			PaletteDisplay.editCellNum = new int[Globals.MAX_FINGER_ID];			// no cell to edit yet
			for(int i = 0 ; i < PaletteDisplay.editCellNum.Length ; i++)
			{
				PaletteDisplay.editCellNum[i] = -1 ; // no edit cell for any finger at the moment
			}
			
		}
		/// <summary>
		/// Clears solo and volume-edit modes and the touch count.
		/// </summary>
		public static void reset()
		{
		
			Globals.playInfo.soloSwitch = false;
			PaletteDisplay.editVolumesFlag = false;
			PaletteDisplay.toggleVolume = false;

			touchDownCount = 0 ;
			// Moves each text node out of the matrix scene and into the palette scene at layer 1.
			// Passing false keeps the node alive for re-adding.
			for(int k = 0 ; k < Globals.textArray.Length ; k++)
			{
				Globals.playInfo.matrixScene.RemoveChild(Globals.textArray[k],false);	// remove from musicmatrix scene
				Globals.playInfo.paletteScene.AddChild(Globals.textArray[k],1);			// add to palette scene
			}
			
		}

	}
}
