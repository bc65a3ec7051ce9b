// Stand-in for the console SDK's touch panel: no panel here. Lines read from standard input (on
// a background thread, typed live or piped) drive it; each Touch.GetData call is one frame and
// takes the lines that are due (see DESIGN.md): wait MS, down ID X Y, move ID X Y, up ID,
// type TEXT, show, quit, and # comments. Coordinates are screen pixels of the 960 x 544 screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Sce.PlayStation.HighLevel.UI;

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus { Down, Move, Up }

	public class TouchData
	{
		internal TouchData(int id, float x, float y, TouchStatus status)
		{
			ID = id;
			X = x;
			Y = y;
			Status = status;
		}

		public int ID { get; private set; }

		/// <summary>-0.5 at the left edge of the screen to 0.5 at the right.</summary>
		public float X { get; private set; }

		/// <summary>-0.5 at the top edge of the screen to 0.5 at the bottom.</summary>
		public float Y { get; private set; }
		public TouchStatus Status { get; private set; }
	}

	public static class Touch
	{
		private class Finger
		{
			public int ID;
			public float X;
			public float Y;
			public TouchStatus Status;
		}

		private static readonly Queue<string> lines = new Queue<string>();
		private static readonly List<Finger> fingers = new List<Finger>();
		private static bool started;
		private static double waitUntil;

		/// <summary>Set by a "quit" line; SystemEvents.CheckEvents then ends the process.</summary>
		internal static volatile bool QuitRequested;

		/// <summary>
		/// One frame of the panel: the lines due now are taken, then every finger on the panel is
		/// reported (Down in its first frame, Move while held, Up for one frame when lifted).
		/// </summary>
		public static List<TouchData> GetData(int deviceIndex)
		{
			if (!started)
			{
				started = true;
				Thread reader = new Thread(ReadInput);
				reader.IsBackground = true;
				reader.Name = "touch input";
				reader.Start();
			}
			TakeLines();
			List<TouchData> data = new List<TouchData>();
			foreach (Finger f in fingers)
			{
				data.Add(new TouchData(f.ID, f.X / 960.0f - 0.5f, f.Y / 544.0f - 0.5f, f.Status));
			}
			fingers.RemoveAll(f => f.Status == TouchStatus.Up);
			foreach (Finger f in fingers)
			{
				f.Status = TouchStatus.Move;
			}
			return data;
		}

		private static void ReadInput()
		{
			try
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
				{
					lock (lines)
					{
						lines.Enqueue(line);
					}
				}
			}
			catch (Exception)
			{
				// No standard input: the panel stays untouched.
			}
		}

		/// <summary>
		/// Takes lines in order until one must wait: a wait not yet over, a second down/move/up for
		/// a finger already moved this frame, or type/show/quit after a finger line this frame
		/// (so they act once the program has seen that finger's frame).
		/// </summary>
		private static void TakeLines()
		{
			HashSet<int> moved = new HashSet<int>();
			while (!QuitRequested && Clock.ExactMs >= waitUntil)
			{
				string line;
				lock (lines)
				{
					if (lines.Count == 0)
					{
						return;
					}
					line = lines.Peek();
				}
				string text = line.TrimStart();
				string command = text.Split(' ', '\t')[0];
				if (command != "type" && text.IndexOf('#') >= 0)
				{
					text = text.Substring(0, text.IndexOf('#'));
				}
				string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				command = words.Length > 0 ? words[0] : "";
				int id = 0;
				bool finger = (command == "down" || command == "move" || command == "up")
					&& words.Length > 1 && int.TryParse(words[1], out id);
				if ((finger && moved.Contains(id))
					|| ((command == "type" || command == "show" || command == "quit") && moved.Count > 0))
				{
					return;
				}
				lock (lines)
				{
					lines.Dequeue();
				}
				if (finger)
				{
					moved.Add(id);
				}
				Take(command, words, text, id);
			}
		}

		private static void Take(string command, string[] words, string text, int id)
		{
			Finger held = fingers.Find(f => f.ID == id);
			float x = 0;
			float y = 0;
			bool point = words.Length == 4 && Number(words[2], out x) && Number(words[3], out y);
			float ms;
			if (command == "")
			{
				return;
			}
			else if (command == "wait" && words.Length == 2 && Number(words[1], out ms))
			{
				waitUntil = Clock.ExactMs + ms;
			}
			else if (command == "down" && point)
			{
				if (held == null)
				{
					held = new Finger { ID = id };
					fingers.Add(held);
				}
				held.X = x;
				held.Y = y;
				held.Status = TouchStatus.Down;
			}
			else if (command == "move" && point && held != null)
			{
				held.X = x;
				held.Y = y;
			}
			else if (command == "up" && words.Length == 2 && held != null)
			{
				held.Status = TouchStatus.Up;
			}
			else if (command == "type")
			{
				string typed = text.Length > 5 ? text.Substring(5) : "";
				EditableText.AnswerKeyboard(typed.TrimEnd('\r', '\n'));
			}
			else if (command == "show" && words.Length == 1)
			{
				UISystem.PrintWidgets();
			}
			else if (command == "quit" && words.Length == 1)
			{
				QuitRequested = true;
			}
			else
			{
				Console.Error.WriteLine("touch input: line not understood (or finger not down): " + text.Trim());
			}
		}

		private static bool Number(string word, out float value)
		{
			return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}
	}
}
