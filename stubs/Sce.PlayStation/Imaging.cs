// Stand-in for the console SDK's imaging: no rasteriser here. Fonts need their file to exist and
// measure text by a simple rule (each character half the font size wide, a line as high as the
// size); images are blocks of their fill colour and DrawText draws nothing.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Imaging
{
	public enum ImageMode { Rgba }
	public enum FontStyle { Regular }

	public struct ImageSize
	{
		public int Width;
		public int Height;

		public ImageSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct ImageColor
	{
		public int R;
		public int G;
		public int B;
		public int A;

		public ImageColor(int r, int g, int b, int a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}
	}

	public struct ImagePosition
	{
		public int X;
		public int Y;

		public ImagePosition(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	/// <summary>Font.Metrics.</summary>
	public struct FontMetrics
	{
		public int Height;
	}

	public class Font
	{
		public Font(string filename, int size, FontStyle style)
		{
			if (!File.Exists(filename))
			{
				throw new FileNotFoundException("font not found: " + filename, filename);
			}
			Size = size;
			Style = style;
		}

		/// <summary>The system font a UI label starts with: it needs no file.</summary>
		internal Font(int size)
		{
			Size = size;
		}

		public int Size { get; set; }
		internal FontStyle Style { get; private set; }
		public FontMetrics Metrics => new FontMetrics { Height = Size };

		public int GetTextWidth(string text)
		{
			return (text ?? "").Length * Size / 2;
		}
	}

	public class Image
	{
		private readonly ImageSize size;
		private readonly ImageColor color;

		public Image(ImageMode mode, ImageSize size, ImageColor color)
		{
			this.size = size;
			this.color = color;
		}

		public void DrawText(string text, ImageColor color, Font font, ImagePosition position)
		{
		}

		/// <summary>RGBA bytes, every pixel the fill colour.</summary>
		public byte[] ToBuffer()
		{
			byte[] buffer = new byte[Math.Max(0, size.Width * size.Height * 4)];
			for (int i = 0; i < buffer.Length; i += 4)
			{
				buffer[i] = (byte)color.R;
				buffer[i + 1] = (byte)color.G;
				buffer[i + 2] = (byte)color.B;
				buffer[i + 3] = (byte)color.A;
			}
			return buffer;
		}

		public void Dispose()
		{
		}
	}
}
