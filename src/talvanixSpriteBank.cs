/*
 * Batches many textured, tinted quads from a single texture into flat vertex, colour and
 * texture-coordinate arrays, then draws them in one DrawArrays call. create sizes the arrays for
 * arraySize sprites and builds the vertex buffer and screen matrix. Each addSprite call appends
 * six vertices (two triangles), and the three counters advance in step. drawSpriteList uploads the
 * arrays, draws, then resets the counters for the next batch, while drawSpriteList2 draws without
 * resetting. setZoom and fade change the matrix and alpha that the following draws use.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;


namespace MusicMatrix
{
	public class talvanixSpriteBank
	{
		public string text;
		public int ID;
		public float priority;
		public float[] vertices1;
		public float[] vertices2;
		public int MAX_SPRITES = 200;
		public float jWidth;
		public float jHeight;
	
	
		/// <summary>
		/// These four-vertex tables are separate from the per-sprite arrays built in create;
		/// addSprite writes its own texture coordinates and colours into texcoords3 and colors3.
		/// </summary>
		public float[] texcoords = new float[] {
			0.0f, 0.0f,
			0.0f, 1.0f,
			1.0f, 0.0f,
			1.0f, 1.0f,
		};
	
		public float[] colors = new float[] {
			1.0f, 1.0f, 1.0f, 1.0f,
			1.0f, 1.0f, 1.0f, 1.0f,
			1.0f, 1.0f, 1.0f, 1.0f,
			1.0f, 1.0f, 1.0f, 1.0f,
		};
	
		public float[] texcoords3;
		public float[] colors3;
		public float[] vertices3;
		/// <summary>
		/// Write positions, in floats, into texcoords3, colors3 and vertices3. Each sprite adds 12,
		/// 24 and 18 to them respectively.
		/// </summary>
		public int texIndexSize = 0;
		public int colIndexSize = 0;
		public int vertIndexSize = 0;
		public Matrix4 unitScreenMatrix;
		public ushort [] indices;
		public VertexBuffer vertexBuffer;
		public int indexSize;
		public Texture2D jTexture;
		public float zoom = 1.0f;
		public float fade = 1.0f;
	
		/// <summary>
		/// Only the write positions go back to zero. The old array contents stay, and are
		/// overwritten by the next addSprite calls.
		/// </summary>
		public void reset()
		{
			texIndexSize = 0;
			colIndexSize = 0;
			vertIndexSize = 0;
		}
	
	
		/// <summary>
		/// Replaces the default of 200 with arraySize. At most arraySize sprites fit between
		/// resets; one more writes past the arrays and throws IndexOutOfRangeException.
		/// </summary>
		public void create(Texture2D tex, int arraySize)
		{
			MAX_SPRITES = arraySize;
	
			jTexture = tex;
			reset();
			vertices3 = new float[(3 * 6 * MAX_SPRITES)];
			colors3 = new float[(4 * 6 * MAX_SPRITES)];
			texcoords3 = new float[(2 * 6 * MAX_SPRITES)];
	
			// The shared shader is loaded only once, by the first bank created.
			if (!talvanixShader.loaded)
			{
				talvanixShader.load();
			}
		
			// Integer division by 8 before conversion to float, so a 100-wide texture gives 12.
			jWidth = jTexture.Width / 8;
			jHeight = jTexture.Height / 8;
		
		
			// make a vertex array with room for MAX_SPRITES sprites of 6 vertices each.
			vertexBuffer = new VertexBuffer(MAX_SPRITES * 6, indexSize,
			                                VertexFormat.Float3, 		// vertices
			                                VertexFormat.Float2, 	// texcoords
			                                VertexFormat.Float4);		// colors;
		
			// fill the vertex array.
			vertexBuffer.SetVertices(0,vertices3);
			vertexBuffer.SetVertices(1,texcoords3);
			vertexBuffer.SetVertices(2,colors3);
		
			// Create a matrix to scale the unit square vertex values into the [-1,1] screen values, and flip the y coordinate
			ImageRect screen = Globals.graphics.Screen.Rectangle;
			int screenWidth = Globals.screenWidth;
			int screenHeight = Globals.screenHeight;
			// Maps pixel coordinates with a top-left origin to clip space: x 0 gives -1 and x
			// screenWidth gives +1, while y 0 gives +1 and y screenHeight gives -1, which flips y.
			unitScreenMatrix = new Matrix4(2.0f / screenWidth, 0, 0, 0, 0, -2.0f / screenHeight, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, -1.0f, 1.0f, 0.0f, 1.0f);
		}
	
		public void setZoom(float z)
		{
			zoom = z;
			// The other w terms of the matrix are zero, so M44 becomes each vertex's w. After the
			// divide, positions scale by 1/zoom about the screen centre; a zoom of 2 halves the
			// image.
			unitScreenMatrix.M44 = zoom;
		}
	
		public void setZoom(float z, float f)
		{
			zoom = z;
			fade = f;
			// Here zoom is used as the progress of the UI overshoot interpolator from 0 to 1,
			// rather than as the w value itself.
			unitScreenMatrix.M44 = Sce.PlayStation.HighLevel.UI.AnimationUtility.OvershootInterpolator(0.0f, 1.0f, zoom);
		}
	
		public void setPriority(float p)
		{
			priority = p;
		}
	
		/// <summary>
		/// Maps the full texture with the image's top at y. Note that the parameter order of the
		/// full overload is tx1, tx2, ty2, ty1.
		/// </summary>
		public void addSprite(float x, float y, float w, float h, UIColor colr, float rotate)
		{
			addSprite(x, y, w, h, 0.0f, 1.0f, 1.0f, 0.0f, colr, rotate);
		}
	
		public void addSpriteFlipY(float x, float y, float w, float h, UIColor colr, float rotate)
		{
			// Passes ty2 0 and ty1 1, so the texture's v runs from 1 at y to 0 at y+h, which draws
			// it upside down.
			addSprite(x, y, w, h, 0.0f, 1.0f, 0.0f, 1.0f, colr, rotate);
		}
	
		public void addSprite(float x, float y, float w, float h, float tx1, float tx2, float ty2, float ty1, UIColor colr, float rotate)
		{
			// Every vertex alpha is scaled by the current fade, so an alpha of 0.8 with a fade of
			// 0.5 draws at 0.4.
			colr.A *= fade;
			if (rotate == 0.0f)
			{
				// triangle 1
				vertices3[vertIndexSize+0] = x;
				vertices3[vertIndexSize+1] = y;
				vertices3[vertIndexSize+2] = 0.0f;
		
				vertices3[vertIndexSize+3] = x;
				vertices3[vertIndexSize+4] = y + h;
				vertices3[vertIndexSize+5] = 0.0f;
	
				vertices3[vertIndexSize+6] = x + w;
				vertices3[vertIndexSize+7] = y;
				vertices3[vertIndexSize+8] = 0.0f;
	
				// triangle 2
				vertices3[vertIndexSize+9] = x;
				vertices3[vertIndexSize+10] = y + h;
				vertices3[vertIndexSize+11] = 0.0f;
	
				vertices3[vertIndexSize+12] = x + w;
				vertices3[vertIndexSize+13] = y;
				vertices3[vertIndexSize+14] = 0.0f;
	
				vertices3[vertIndexSize+15] = x + w;
				vertices3[vertIndexSize+16] = y + h;
				vertices3[vertIndexSize+17] = 0.0f;
				
			}
			else
			{
				// Corners are offset from the centre (x+w/2, y+h/2) and rotated by rotate radians.
				// In these y-down coordinates, a positive angle turns the sprite
				// counter-clockwise: at 90 degrees the offset (w/2, 0) moves to (0, -w/2), above
				// the centre.
				float x1 = w / 2.0f;
				float y1 = h / 2.0f;
				float x2 = w - x1;
				float y2 = h - y1;
	
				float sinTheta = (float)Math.Sin(rotate);
				float cosTheta = (float)Math.Cos(rotate);
	
				// -x2,-y2
				float xr1 = -x2 * cosTheta + -y2 * sinTheta;
				float yr1 = -y2 * cosTheta - -x2 * sinTheta;
	
				// x1,-y2
				float xr2 = x1 * cosTheta + -y2 * sinTheta;
				float yr2 = -y2 * cosTheta - x1 * sinTheta;
	
				// -x2,y1
				float xr3 = -x2 * cosTheta + y1 * sinTheta;
				float yr3 = y1 * cosTheta - -x2 * sinTheta;
	
				// x1,y1
				float xr4 = x1 * cosTheta + y1 * sinTheta;
				float yr4 = y1 * cosTheta - x1 * sinTheta;
				
				// triangle 1
				vertices3[vertIndexSize+0] = x + x1 + xr1;
				vertices3[vertIndexSize+1] = y + y1 + yr1;
				vertices3[vertIndexSize+2] = 0.0f;
		
				vertices3[vertIndexSize+3] = x + x1 + xr3;
				vertices3[vertIndexSize+4] = y + y1 + yr3;
				vertices3[vertIndexSize+5] = 0.0f;
	
				vertices3[vertIndexSize+6] = x + x1 + xr2;
				vertices3[vertIndexSize+7] = y + y1 + yr2;
				vertices3[vertIndexSize+8] = 0.0f;
	
				// triangle 2
				vertices3[vertIndexSize+9] = x + x1 + xr3;
				vertices3[vertIndexSize+10] = y + y1 + yr3;
				vertices3[vertIndexSize+11] = 0.0f;
	
				vertices3[vertIndexSize+12] = x + x1 + xr2;
				vertices3[vertIndexSize+13] = y + y1 + yr2;
				vertices3[vertIndexSize+14] = 0.0f;
	
				vertices3[vertIndexSize+15] = x + x1 + xr4;
				vertices3[vertIndexSize+16] = y + y1 + yr4;
				vertices3[vertIndexSize+17] = 0.0f;
			}
			
			vertIndexSize += 18;
			
			// The same colour goes on all six vertices, so each quad has one flat tint.
			for (int i = 0; i < 6; i++)
			{
				colors3[i*4+colIndexSize] = colr.R;
				colors3[i*4+1+colIndexSize] = colr.G;
				colors3[i*4+2+colIndexSize] = colr.B;
				colors3[i*4+3+colIndexSize] = colr.A;
			}
			
			colIndexSize += 4 * 6;
			
			// Each vertex gets the texture coordinate of its corner: (tx1, ty1) for (x, y), (tx1,
			// ty2) for (x, y+h), and so on, in the vertex order written above.
			texcoords3[texIndexSize+0] = tx1;
			texcoords3[texIndexSize+1] = ty1;
			
			texcoords3[texIndexSize+2] = tx1;
			texcoords3[texIndexSize+3] = ty2;
			
			texcoords3[texIndexSize+4] = tx2;
			texcoords3[texIndexSize+5] = ty1;
			
			texcoords3[texIndexSize+6] = tx1;
			texcoords3[texIndexSize+7] = ty2;
			
			texcoords3[texIndexSize+8] = tx2;
			texcoords3[texIndexSize+9] = ty1;
			
			texcoords3[texIndexSize+10] = tx2;
			texcoords3[texIndexSize+11] = ty2;
	
			texIndexSize += 2 * 6;
		}
	
		public void drawSpriteList()
		{
			// An empty batch skips all state changes and the draw.
			if (vertIndexSize == 0)
			{
				return;
			}
		
			// update vertex buffer with newly modified array.
			vertexBuffer.SetVertices(0, vertices3);
			vertexBuffer.SetVertices(1, texcoords3);
			vertexBuffer.SetVertices(2, colors3);
			
			// modify graphics states
			Globals.graphics.SetVertexBuffer(0, vertexBuffer);
	
			Globals.graphics.SetShaderProgram(talvanixShader.shaderProgram);
			Globals.graphics.SetTexture(0, jTexture);
	
			// update transform matrix
			talvanixShader.shaderProgram.SetUniformValue(0, ref unitScreenMatrix);
		
			// draw triangles
			Globals.graphics.DrawArrays(DrawMode.Triangles,  // Draw mode
				              0,             // First
				              vertIndexSize/3);         // Number of vertices
			reset();
		}
	
		/// <summary>
		/// Draws like drawSpriteList but leaves the counters as they are, so the next addSprite
		/// calls append to this batch and a later draw includes these sprites again.
		/// </summary>
		public void drawSpriteList2()
		{
			if (vertIndexSize == 0)
			{
				return;
			}
		
			// update vertex buffer with newly modified array.
			vertexBuffer.SetVertices(0, vertices3);
			vertexBuffer.SetVertices(1, texcoords3);
			vertexBuffer.SetVertices(2, colors3);
			
			// modify graphics states
			Globals.graphics.SetVertexBuffer(0, vertexBuffer);
	
			Globals.graphics.SetShaderProgram(talvanixShader.shaderProgram);
			Globals.graphics.SetTexture(0, jTexture);
	
			// update transform matrix
			talvanixShader.shaderProgram.SetUniformValue(0, ref unitScreenMatrix);
		
			// draw triangles
			Globals.graphics.DrawArrays(DrawMode.Triangles,  // Draw mode
				              0,             // First
				              vertIndexSize/3);         // Number of vertices
		}
	}
}
