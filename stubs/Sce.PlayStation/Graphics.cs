// Stand-in for the console SDK's graphics: no GPU here. The screen is 960 x 544, SwapBuffers
// paces frames to about 60 a second, textures read their size from the PNG header, and every
// draw call, shader, frame buffer and vertex buffer only keeps what it is given.
using System;
using System.IO;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
	/// <summary>
	/// GraphicsContext stores what it is given in fields, and only GetFrameBuffer reads any of them
	/// back; SetFrameBuffer with null returns to the screen's own buffer. A texture's size comes
	/// either from the constructor arguments or from the width and height fields of the PNG header.
	/// </summary>
	public enum PixelFormat { Rgba, Depth16 }
	public enum MultiSampleMode { None }
	public enum PixelBufferOption { Renderable }
	public enum TextureFilterMode { Disabled }
	public enum EnableMode { Blend }
	public enum VertexFormat { Float2, Float3, Float4 }
	public enum DrawMode { Triangles }

	/// <summary>The display the context draws to (GraphicsContext.Screen).</summary>
	public class GraphicsScreen
	{
		public int Width => 960;
		public int Height => 544;
		public ImageRect Rectangle => new ImageRect(0, 0, Width, Height);
	}

	public class GraphicsContext
	{
		private const double FrameMs = 1000.0 / 60.0;

		private readonly GraphicsScreen screen = new GraphicsScreen();
		private readonly FrameBuffer screenFrameBuffer = new FrameBuffer();
		private FrameBuffer frameBuffer;
		private ImageRect viewport;
		private Vector4 clearColor;
		private bool blend;
		private readonly VertexBuffer[] vertexBuffers = new VertexBuffer[4];
		private readonly Texture2D[] textures = new Texture2D[4];
		private ShaderProgram shaderProgram;

		public GraphicsContext(int width, int height, PixelFormat colorFormat, PixelFormat depthFormat, MultiSampleMode multiSampleMode)
		{
			frameBuffer = screenFrameBuffer;
			viewport = screen.Rectangle;
		}

		public GraphicsScreen Screen => screen;

		public void SetViewport(ImageRect rectangle)
		{
			viewport = rectangle;
		}

		public void SetViewport(int x, int y, int width, int height)
		{
			viewport = new ImageRect(x, y, width, height);
		}

		public void SetClearColor(Vector4 color)
		{
			clearColor = color;
		}

		public void Clear()
		{
		}

		/// <summary>Waits for the next 1/60 s boundary of the stand-in's clock.</summary>
		public void SwapBuffers()
		{
			double now = Clock.ExactMs;
			// Unlike the SDK's, this presents no frame and only sleeps to the next multiple of
			// 1000/60 ms: at 40 ms the next boundary is 50 ms, so it waits 10 ms.
			double next = (Math.Floor(now / FrameMs) + 1) * FrameMs;
			int wait = (int)Math.Ceiling(next - now);
			if (wait > 0)
			{
				Thread.Sleep(wait);
			}
		}

		public void Dispose()
		{
		}

		public FrameBuffer GetFrameBuffer()
		{
			return frameBuffer;
		}

		public void SetFrameBuffer(FrameBuffer buffer)
		{
			frameBuffer = buffer ?? screenFrameBuffer;
		}

		public void Enable(EnableMode mode, bool status)
		{
			blend = status;
		}

		public void SetVertexBuffer(int index, VertexBuffer buffer)
		{
			vertexBuffers[index] = buffer;
		}

		public void SetShaderProgram(ShaderProgram program)
		{
			shaderProgram = program;
		}

		public void SetTexture(int index, Texture2D texture)
		{
			textures[index] = texture;
		}

		public void DrawArrays(DrawMode mode, int first, int count)
		{
		}
	}

	public class FrameBuffer
	{
		private Texture2D colorTarget;

		public void SetColorTarget(Texture2D texture, int level)
		{
			colorTarget = texture;
		}

		public void Dispose()
		{
		}
	}

	public class Texture2D
	{
		private byte[] pixels;
		private TextureFilterMode filter;

		public Texture2D(int width, int height, bool mipmap, PixelFormat format)
		{
			Width = width;
			Height = height;
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format, PixelBufferOption option)
			: this(width, height, mipmap, format)
		{
		}

		/// <summary>From the bytes of a PNG file: the size comes from its header.</summary>
		public Texture2D(byte[] fileImage, bool mipmap, PixelFormat format)
		{
			ReadPngSize(fileImage, "image bytes");
		}

		/// <summary>From a PNG file: a missing file or one that is not a PNG throws.</summary>
		public Texture2D(string fileName, bool mipmap, PixelFormat format)
		{
			ReadPngSize(File.ReadAllBytes(fileName), fileName);
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		private void ReadPngSize(byte[] data, string source)
		{
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			bool ok = data != null && data.Length >= 24
				&& data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R';
			for (int i = 0; ok && i < signature.Length; i++)
			{
				ok = data[i] == signature[i];
			}
			if (!ok)
			{
				throw new InvalidDataException("not a PNG image: " + source);
			}
			Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
		}

		public void SetPixels(int level, byte[] data)
		{
			pixels = data;
		}

		public void SetPixels(int level, byte[] data, int dx, int dy, int dw, int dh)
		{
			pixels = data;
		}

		public void SetFilter(TextureFilterMode mode)
		{
			filter = mode;
		}

		public void Dispose()
		{
		}
	}

	public class VertexBuffer
	{
		private readonly float[][] streams = new float[3][];

		public VertexBuffer(int vertexCount, int indexCount, VertexFormat format0, VertexFormat format1, VertexFormat format2)
		{
		}

		public void SetVertices(int stream, float[] vertices)
		{
			streams[stream] = vertices;
		}
	}

	public class ShaderProgram
	{
		private readonly string[] uniformNames = new string[8];
		private readonly Matrix4[] uniformValues = new Matrix4[8];

		/// <summary>The shader file must exist (it is not compiled).</summary>
		public ShaderProgram(string fileName)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException("shader not found: " + fileName, fileName);
			}
		}

		public void SetUniformBinding(int index, string name)
		{
			uniformNames[index] = name;
		}

		public void SetUniformValue(int index, ref Matrix4 value)
		{
			uniformValues[index] = value;
		}
	}
}
