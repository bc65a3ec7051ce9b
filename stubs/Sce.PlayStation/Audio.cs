// Stand-in for the console SDK's audio: no device here. A Sound reads its WAV header to know its
// length; standard output is the speaker: each Play() prints one line, and each Stop() of a
// player that is still playing prints one line.
using System;
using System.IO;
using System.Text;

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Playing, Stopped }

	public class Sound
	{
		/// <summary>Reads the WAV header of the file; a missing or bad file throws.</summary>
		public Sound(string filename)
		{
			byte[] data = File.ReadAllBytes(filename);
			if (data.Length < 12 || Tag(data, 0) != "RIFF" || Tag(data, 8) != "WAVE")
			{
				throw new InvalidDataException("not a WAV file: " + filename);
			}
			long bytesPerSecond = 0;
			long dataBytes = -1;
			int at = 12;
			while (at + 8 <= data.Length)
			{
				long size = BitConverter.ToUInt32(data, at + 4);
				if (Tag(data, at) == "fmt " && at + 20 <= data.Length)
				{
					bytesPerSecond = BitConverter.ToUInt32(data, at + 16);
				}
				else if (Tag(data, at) == "data")
				{
					dataBytes = Math.Min(size, data.Length - at - 8);
				}
				long next = at + 8 + size + (size & 1);
				if (next > data.Length)
				{
					break;
				}
				at = (int)next;
			}
			if (bytesPerSecond == 0 || dataBytes < 0)
			{
				throw new InvalidDataException("WAV file without format or data: " + filename);
			}
			LengthMs = dataBytes * 1000.0 / bytesPerSecond;
			const string root = "/Application/";
			Name = filename.StartsWith(root, StringComparison.Ordinal) ? filename.Substring(root.Length) : filename;
		}

		/// <summary>The file's path below /Application, as printed.</summary>
		internal string Name { get; private set; }
		internal double LengthMs { get; private set; }

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer(this);
		}

		private static string Tag(byte[] data, int at)
		{
			return Encoding.ASCII.GetString(data, at, 4);
		}
	}

	/// <summary>
	/// Playing from Play() until the sound's length has passed at PlaybackRate (a rate change
	/// while playing applies from then on), or until Stop().
	/// </summary>
	public class SoundPlayer
	{
		private readonly Sound sound;
		private readonly object sync = new object();
		private float rate = 1.0f;
		private bool playing;
		private double playedMs;
		private double sinceMs;

		internal SoundPlayer(Sound sound)
		{
			this.sound = sound;
			Volume = 1.0f;
		}

		public float PlaybackRate
		{
			get { return rate; }
			set
			{
				lock (sync)
				{
					if (playing)
					{
						playedMs = Position();
						sinceMs = Clock.ExactMs;
					}
					rate = value;
				}
			}
		}

		public float Volume { get; set; }
		public float Pan { get; set; }

		public SoundStatus Status
		{
			get
			{
				lock (sync)
				{
					if (playing && Position() >= sound.LengthMs)
					{
						playing = false;
					}
					return playing ? SoundStatus.Playing : SoundStatus.Stopped;
				}
			}
		}

		public void Play()
		{
			lock (sync)
			{
				playing = true;
				playedMs = 0;
				sinceMs = Clock.ExactMs;
				Clock.Print("sound play " + sound.Name + " rate=" + Clock.Num(rate) + " volume=" + Clock.Num(Volume) + " pan=" + Clock.Num(Pan));
			}
		}

		public void Stop()
		{
			lock (sync)
			{
				if (Status == SoundStatus.Playing)
				{
					playing = false;
					Clock.Print("sound stop " + sound.Name);
				}
			}
		}

		public void Dispose()
		{
		}

		private double Position()
		{
			return playedMs + (Clock.ExactMs - sinceMs) * rate;
		}
	}
}
