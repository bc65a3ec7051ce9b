using System;

namespace MusicMatrix
{
		//
		// Serializable as part of the DataToSave
		//
		[Serializable()]
		public class DataToSave
		{
			// matrixPlayer creates these lists:
			public LivePlay livePlay;

			/// <summary>
			/// Parameterless constructor needed by XmlSerializer; livePlay stays null until
			/// matrixPlayer assigns it.
			/// </summary>
			public DataToSave()
			{
			}
		}
}
