using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MusicMatrix
{
	/// <summary>
	/// Persisted via XmlSerializer, so public fields without [XmlIgnore] make up the saved session.
	/// </summary>
	[Serializable()]
	public class LivePlay
	{
		// matrixPlayer creates these lists:
		public List<LivePlayPresetCell> livePlayPresetCellList; 		// The list of presets we can use to initialise our live play array.
		public List<MatrixInfo> livePlayCellList;   		// The array of cells defining the live play array

		// Our matrix is continually synced to this:
		public int BPM;
		// will be asked on loading this LivePlay object.
		public bool deletableFlag;

		/* Internal Data that we don't want serialized: */
			[XmlIgnore]public int lastBPM;
			[XmlIgnore]public float startTimeMS;
			[XmlIgnore]public List<MatrixInfo> matrixPlayingList;
			[XmlIgnore]public List<MatrixInfo> resumePlayingList;


		// Deduced members: (set within contructor)
			public uint width;
			public uint height;
			public uint numberOfMatrices;	// width * height
			public uint numberOfPresets;	// width

		/// <summary>
		/// Fixed 8 x 4 grid: 32 matrix cells and one preset per column, each preset starting with
		/// an empty playCellList.
		/// </summary>
		public LivePlay()
		{
			numberOfMatrices = 32;
			width = 8;
			height = 4;
			numberOfPresets = 8;

			livePlayCellList = new List<MatrixInfo>();
			livePlayPresetCellList = new List<LivePlayPresetCell>();
			for (int i = 0; i < numberOfMatrices; i++) {
				livePlayCellList.Add(new MatrixInfo());
			}
			for (int i = 0; i < numberOfPresets; i++) {
				livePlayPresetCellList.Add(new LivePlayPresetCell());
				livePlayPresetCellList[i].playCellList =  new List<string>();
			}
		}
		/// <summary>
		/// Linear search by ID; on a miss, index is left unchanged and false is returned. With
		/// duplicate IDs the first match wins.
		/// </summary>
		public bool getIndexUsingID(List<MatrixInfo> matrixInfoList, string ID,ref int index)
		{
			for (int i = 0; i < matrixInfoList.Count; i++) {
				if (matrixInfoList[i].ID==ID) {
					index = i;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The ID parameter is never written; the ID comes back as the return value, and an
		/// out-of-range index throws.
		/// </summary>
		public string getIDUsingIndex(int index,ref string ID)
		{
			return ( livePlayCellList[index].ID );
		}
	}
}
