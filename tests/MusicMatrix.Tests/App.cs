using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MusicMatrix.Tests
{
	/// <summary>
	/// Starts the program as the README's start command does (the built program, with /Application
	/// mapped to src/ and /Documents to Documents/) and drives it with touch lines.
	/// </summary>
	public static class App
	{
		public static readonly string Repo = FindRepo();

		static App()
		{
			Directory.CreateDirectory(Repo + "/Documents");
			Link("/Application", Repo + "/src");
			Link("/Documents", Repo + "/Documents");
		}

		/// <summary>Empties /Documents, runs the program with these lines and returns what it printed.</summary>
		public static string Run(params string[] lines)
		{
			Clear();
			return Continue(lines);
		}

		public static void Clear()
		{
			foreach (string entry in Directory.GetFileSystemEntries("/Documents/"))
			{
				if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
			}
		}

		/// <summary>A copy of the shipped sketch in /Documents/UserData, its text changed by pairs of old, new.</summary>
		public static void Sketch(string name, params string[] changes)
		{
			string text = File.ReadAllText(Repo + "/src/data/UserData/00001_Demo.xml");
			for (int i = 0; i < changes.Length; i += 2)
			{
				text = text.Replace(changes[i], changes[i + 1]);
			}
			Directory.CreateDirectory("/Documents/UserData");
			File.WriteAllText("/Documents/UserData/" + name, text);
		}

		/// <summary>Runs the program on /Documents as it is.</summary>
		public static string Continue(params string[] lines)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "MusicMatrix.dll"));
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			using (Process p = Process.Start(start))
			{
				p.StandardInput.Write(string.Join("\n", lines) + "\nquit\n");
				p.StandardInput.Close();
				string output = p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(180000), "the program did not quit");
				Assert.Equal(0, p.ExitCode);
				return output;
			}
		}

		/// <summary>Screen pixels of the middle of palette cell n (8 x 4 grid).</summary>
		public static string Cell(int n)
		{
			return Screen(167 + 74 * (n % 8), 62 + 120 * (n / 8));
		}

		/// <summary>Screen pixels of the middle of editor grid cell (x, y) with rows of the given height.</summary>
		public static string Grid(int x, int y, int rowHeight = 40)
		{
			return Screen(125 + 40 * x, rowHeight * y + rowHeight / 2 - 2);
		}

		/// <summary>Layout units (854 x 480) to screen pixels (960 x 544).</summary>
		public static string Screen(float x, float y)
		{
			return Math.Round(x * 960 / 854) + " " + Math.Round(y * 544 / 480);
		}

		public static string Tap(string at)
		{
			return "down 1 " + at + "\nup 1\nwait 100";
		}

		public static string Hold(string at, int ms = 500)
		{
			return "down 1 " + at + "\nwait " + ms + "\nup 1\nwait 100";
		}

		/// <summary>A hold on palette cell n opens its editor; the swap is done 2.5 s later.</summary>
		public static string Edit(int n)
		{
			return Hold(Cell(n)) + "\nwait 2500";
		}

		// The editor's buttons and its small palette cell, and the palette's menu button.
		public static readonly string Mode = Tap("59 339"), Loop = Tap("59 477"), Voice = Tap("896 484"),
			Echo = Tap("915 357"), Back = Tap("0 50") + "\nwait 2500", SmallCell = Screen(55, 160), Menu = Tap("40 50") + "\nwait 300";

		/// <summary>
		/// Finger 1 holds palette cell n until its context menu opens, finger 2 taps row "row" of the
		/// menu (scrolling the list up by "scroll" first), then finger 1 lifts.
		/// </summary>
		public static string ContextMenu(int n, int row, int scroll = 0)
		{
			int x = n % 8 < 4 ? 659 : 228;
			string lines = "down 1 " + Cell(n) + "\nwait 500\n";
			if (scroll > 0)
			{
				lines += "down 2 " + x + " 400\nmove 2 " + x + " 300\nmove 2 " + x + " " + (400 - scroll) + "\nup 2\nwait 100\n";
			}
			return lines + "down 2 " + x + " " + Math.Round(49 + 90.67 * row - scroll) + "\nup 2\nwait 100\nup 1\nwait 200";
		}

		/// <summary>Options, Save, the name box of "(new file)", the name, Ok, and Ok on "File Saved".</summary>
		public static string Save(string name = "t")
		{
			return Menu + "\n" + Tap("60 140") + "\nwait 300\n" + Tap("400 130") + "\ntype " + name + "\nwait 200\n" + Ok + "\n" + Ok;
		}

		/// <summary>The newest sketch saved under /Documents/UserData, read by the program's own loader.</summary>
		public static fileLoadSave_TopLevel Saved()
		{
			string file = Directory.GetFiles("/Documents/UserData").Max();
			return LoadSave.deSerializeXMLToLoadedData(File.ReadAllText(file));
		}

		/// <summary>The "sound play" lines printed: time, file, rate, volume, pan.</summary>
		public static List<Sound> Sounds(string output, string file = "")
		{
			List<Sound> sounds = new List<Sound>();
			foreach (string line in output.Split('\n'))
			{
				string[] w = line.Split(' ');
				if (w.Length == 7 && w[1] == "sound" && w[2] == "play" && w[3].Contains(file))
				{
					sounds.Add(new Sound { Ms = long.Parse(w[0]), File = w[3], Rate = Value(w[4]), Volume = Value(w[5]), Pan = Value(w[6]) });
				}
			}
			return sounds;
		}

		/// <summary>The times of the "show" lines, used as marks between steps.</summary>
		public static List<long> Marks(string output)
		{
			return output.Split('\n').Where(l => l.EndsWith(" show")).Select(l => long.Parse(l.Split(' ')[0])).ToList();
		}

		public class Sound
		{
			public long Ms;
			public string File;
			public float Rate;
			public float Volume;
			public float Pan;
		}

		private static float Value(string word)
		{
			return float.Parse(word.Substring(word.IndexOf('=') + 1), CultureInfo.InvariantCulture);
		}

		/// <summary>Options, Load, the sketch in row "row", Ok.</summary>
		public static string Load(int row = 0)
		{
			return Menu + "\n" + Tap("60 45") + "\nwait 300\n" + Tap(Row(row)) + "\n" + Ok;
		}

		/// <summary>Row k of a file list.</summary>
		public static string Row(int k)
		{
			return "300 " + (100 + 107 * k);
		}

		public static readonly string Ok = Tap("380 410") + "\nwait 300", Cancel = Tap("580 410") + "\nwait 300";

		public static void Link(string path, string target)
		{
			FileSystemInfo info = new FileInfo(path);
			if (info.LinkTarget == target) return;
			if (info.LinkTarget != null) File.Delete(path);
			Directory.CreateSymbolicLink(path, target);
		}

		private static string FindRepo()
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "src", "MusicMatrix.csproj")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return dir;
		}
	}
}
