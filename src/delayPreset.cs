/*
 * Builds a fixed table of named delay and chorus settings. delayPresetList.init must run before
 * entries is read, and each call replaces the list with a new one.
 */
using System.Collections.Generic;

namespace MusicMatrix
{
	public class delayPreset
	{
		// e.g 3/4, 2/4, 1e-1/256 etc.
		public string name;
		public float delayValue;
		public int step;
		public int msTime;
		public void init(string s,float del, int st, int ms)
		{
			name = s;
			delayValue = del;
			step = st;
			msTime = ms;
		}
		/// <summary>
		/// Three-argument form for presets without a step: step is forced to 0.
		/// </summary>
		public void init(string s,float del,  int ms)
		{
			name = s;
			delayValue = del;
			step = 0;
			msTime = ms;
		}
	}

	public class delayPresetList
	{
		public List<delayPreset> entries;
		/// <summary>
		/// Entries are added in a fixed order, so positions are stable: 0 is "OFF" with all values
		/// zero, 1 to 4 are the delay variants, and 5 is "Chorus".
		/// </summary>
		public void init()
		{
			entries = new List<delayPreset>();
			delayPreset dp = new delayPreset();
			dp.init("OFF",0.0f,0,0);
			entries.Add(dp);

			dp = new delayPreset();
			dp.init("Delay 3/4 - Normal",0.2f,3,0);
			entries.Add(dp);

			dp = new delayPreset();
			dp.init("Delay 3/4 - slow",0.5f,3,0);
			entries.Add(dp);

			dp = new delayPreset();
			dp.init("Delay 2/4 - Normal",0.2f,2,0);
			entries.Add(dp);

			dp = new delayPreset();
			dp.init("Delay 2/4 - Slow",0.5f,2,0);
			entries.Add(dp);

			dp = new delayPreset();
			// Uses the three-argument init, giving step 0 and msTime 50, while every other entry
			// passes msTime 0.
			dp.init("Chorus",1.0f,50);
			entries.Add(dp);
		}
	}

}
