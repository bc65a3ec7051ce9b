/*
 * Holds one matrix's playback settings and its grid of cells. Fields marked XmlIgnore are runtime
 * layout and play or stop triggers that an XmlSerializer skips. clearArray wipes the grid and its
 * automation row back to empty.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MusicMatrix
{
		[Serializable()]
		public class MatrixInfo
		{
			public bool    mute;
			public int     instrument;
			public int     rack;
			public int     FXType;
			public int 		transpose;
			public float 	volume;
			public uint    cursorPosition;
			public uint    lastCursorPosition;
			public uint    ActiveCount;        // colors.
			public bool onceOffFlag;
			public uint number;
			public string ID;
			public int icon;

			// States:

			[XmlIgnore]public uint cellWidth;
			[XmlIgnore]public uint cellHeight;

			public uint xs; // = CURRENT xSize of the array.
			public uint ys; // = CURRENT ySize of the array.
			[XmlIgnore]public bool stopFlag = false;
			[XmlIgnore]public bool playStatus = false;
			[XmlIgnore]public bool triggerPlay = false;
			[XmlIgnore]public bool triggerStop = false;

			public MatrixCell[][] matrixArray;

			public  List<uint>  automationData;

			public MatrixInfo()
			{
				onceOffFlag = false;
				FXType = 0;
				ActiveCount = 0;
				cursorPosition=0;
				// Starts at 15 rather than at cursorPosition's 0, so the first cursor update sees
				// a change from the last position.
				lastCursorPosition = 15;
				playStatus = false;
				stopFlag = false;
				mute = false;
				instrument = 0;
				rack = 0;
				transpose = 0;
				cellWidth = 0;
				cellHeight = 0;
				volume = 1.0f;
				icon = 0;
				xs = 0;
				ys = 0;
			}
			/// <summary>
			/// Needs matrixArray indexed [x][y] to cover at least xs by ys, and automationData to
			/// hold at least xs entries. Automation is cleared only on the y == 0 pass, so each
			/// column's entry is zeroed once. If ys is 0, automationData is left as it is, but
			/// ActiveCount is still reset.
			/// </summary>
			public void clearArray()
			{
				for(int y=0; y<ys; y++)
				{
					for(int x=0; x<xs; x++)
					{
						if(y==0)
						{
							 automationData[x] = 0;
						}
						matrixArray[x][y].status=0;
					}
				}
				ActiveCount = 0;
			}

		};
}
