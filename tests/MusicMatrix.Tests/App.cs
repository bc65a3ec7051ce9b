using System;
using System.Diagnostics;
using System.IO;
using System.Text;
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
			foreach (string entry in Directory.GetFileSystemEntries("/Documents/"))
			{
				if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
			}
			return Continue(lines);
		}

		/// <summary>Runs the program again on the /Documents the last run left.</summary>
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

		/// <summary>Options, Load, the sketch in row "row", Ok.</summary>
		public static string Load(int row = 0)
		{
			return Tap("40 50") + "\nwait 300\n" + Tap("60 45") + "\nwait 300\n" + Tap("300 " + (100 + 107 * row)) + "\n" + Tap("380 410") + "\nwait 300";
		}

		private static void Link(string path, string target)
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
