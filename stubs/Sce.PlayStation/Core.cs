// Stand-in for the console SDK's core types: plain value structs, and the one clock (and console
// printer) that every line the stand-in prints is timed by.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}
	}

	public struct Vector2i
	{
		public int X;
		public int Y;

		public Vector2i(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Matrix4
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public Matrix4(float m11, float m12, float m13, float m14,
			float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34,
			float m41, float m42, float m43, float m44)
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}
	}

	public struct ImageRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public ImageRect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	/// <summary>
	/// The stand-in's one clock, started the first time the stand-in is touched (the module
	/// initializer runs before any other code of this library), and its printer: every line goes
	/// out whole, under one lock, flushed at once (the audio thread prints too).
	/// </summary>
	internal static class Clock
	{
		private static Stopwatch watch;
		private static readonly object printLock = new object();

#pragma warning disable CA2255 // a library's module initializer is exactly "when first touched"
		[ModuleInitializer]
		internal static void Start()
		{
			watch = Stopwatch.StartNew();
		}
#pragma warning restore CA2255

		internal static long Ms => watch.ElapsedMilliseconds;
		internal static double ExactMs => watch.Elapsed.TotalMilliseconds;

		/// <summary>Prints "&lt;ms&gt; text"; further lines in text follow as they are.</summary>
		internal static void Print(string text)
		{
			lock (printLock)
			{
				Console.Out.Write(Ms + " " + text + "\n");
				Console.Out.Flush();
			}
		}

		/// <summary>Numbers as printed: invariant culture, at most three decimals, no "-0".</summary>
		internal static string Num(float value)
		{
			return (Math.Round((double)value, 3) + 0.0).ToString("0.###", CultureInfo.InvariantCulture);
		}

		/// <summary>Text as printed: in double quotes, with \ " and line breaks escaped.</summary>
		internal static string Quote(string text)
		{
			text = text ?? "";
			return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
		}
	}
}
