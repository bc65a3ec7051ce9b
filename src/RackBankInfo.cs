/*
 * Describes instruments grouped into racks. Each instrument entry carries a name, colour,
 * transpose, rack number and its list of platform Sound objects.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;

namespace MusicMatrix
{
	public class RackBankInfoList
	{
		public List<InstrumentBankInfo> instrumentBankInfoList;
		/// <summary>
		/// Leaves instrumentBankInfoList null, so callers must assign it before use.
		/// </summary>
		public RackBankInfoList()
		{
		}
	}
	public class InstrumentBankInfo
	{
		public int transpose;
		public string name;
		public float r; public float g; public float b;
		public int rack;								 	// if -1 then we havn't set it.
		public List<Sound> soundBank;
		public InstrumentBankInfo()
		{
			transpose = 0;
			rack = -1;
			name = "<not set>";
		}
	}
}
