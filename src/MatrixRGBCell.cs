/*
 * Data holders for the matrix: per-cell colour state that the edit screen adds to and records each
 * frame, a serializable grid cell, and a preset cell whose play flag is not serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MusicMatrix
{
    public class MatrixRGBCell
    {
        public float r;
        
        public float g;
        
        public float b;
		
        public float src_r;
		
        public float src_g;
		
        public float src_b;
		
		public float current_r;
		
        public float current_g;
		
        public float current_b;
    }

	[Serializable()]
    public class MatrixCell
    {
        /// <summary>
        /// 1 means filled; drawing flips it with 1 - status.
        /// </summary>
        public int status;
    }
	
	[Serializable()]
	public class LivePlayPresetCell
	{
		public List<string> playCellList; //rack name and instrument name
		
		[XmlIgnore]
		public bool playStatus;
		
		public LivePlayPresetCell(){
			playStatus = false;
		}
	}
}
