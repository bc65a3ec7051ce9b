using System.Collections.Generic;

namespace MusicMatrix
{
	public class MatrixGlow
	{
		public uint x;
		public uint y;
		public int w;
		public int h;
		public float r;
		public float g;
		public float b;
		public uint ox;				// original unscaled x.
		public uint oy;				// original unscaled y.
		public int index;			// original list that this glow came from eg. editMatrixIndex liveplay index,
									// or -1 for generic tutorial only glow.
		public long initMS;			// when was this glow created.
		public long currentMS;
		public int spriteIndex;
	}

	/// <summary>
	/// A batch of new glows handed from a producer to the render pass.
	/// </summary>
	public class MatrixGlowAddList
	{
		public List<MatrixGlow> list;
		/// <summary>
		/// Status cycles 0 -&gt; 1 -&gt; 2; processMatrixGlow consumes only lists at 1.
		/// </summary>
		public int status;		// 0 = empty, 1 = yes - 'ready to process' 2 = processed;
		public MatrixGlowAddList()
		{
			status = 0;			// 0 = empty;
			list = new List<MatrixGlow>();
		}
	}

	//
	// The MatrixGlow's across all threads in one bank:
	//
	public class MatrixGlowBank
	{
		public List<MatrixGlowAddList> glowList;
		/// <summary>
		/// Defaults to 0, matching the empty status.
		/// </summary>
		public int GlowList_Empty;
		public int GlowList_ReadyToProcess =1;
		public int GlowList_Processed =2;
		public MatrixGlowBank()
		{
			glowList = new List<MatrixGlowAddList>();
			// Four slots; addFlash callers pass glowListIndex 0..3.
			for(int i=0; i<4; i++)
			{
				glowList.Add(new MatrixGlowAddList());
			}
		}
	}
}
