/*
 * Groups a string ID, a TextInputDialog and an integer index into one record that has no behavior
 * of its own.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{
	public class textInputInfo {
		
		public string ID;
		public TextInputDialog textInput;
		
		public int index = 0;
		

	}
	
}
