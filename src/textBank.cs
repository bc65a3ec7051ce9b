/*
 * Keeps pre-rendered text and raw image data for drawing. textBank turns each string into a
 * texture once, then finds it by exact text match to measure, queue or draw it. textureBank and
 * iconBank hold raw file bytes read on the loader thread, and iconBank builds its textures later
 * in patchTextures.
 */
using System;
using System.IO;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Env = Sce.PlayStation.Core.Environment;

namespace MusicMatrix
{
	public class textBank
	{
		public talvanixSpriteBank[] textSpriteList = null;
		public int index = 0;
		
		 
		/// <summary>
		/// Holds up to 100 strings; createTextureFromTextString throws once that is exceeded.
		/// </summary>
		public void init()
		{
				textSpriteList = new talvanixSpriteBank[100];
				index = 0;
		}
		/// <summary>
		/// Gives the size of a pre-rendered string scaled by the design-to-actual screen ratio,
		/// e.g. 960/1920 = 0.5 turns a 40×20 texture into 20×10. Returns false and leaves w and h
		/// untouched when the string was never rendered.
		/// </summary>
		public bool getTextWH(string text, ref float w, ref float h)
		{
			
			float scaleX = (float)Globals.screenWidth / Globals.actualScreenWidth;
			float scaleY = (float)Globals.screenHeight / Globals.actualScreenHeight;
			for (int i =0; i < index; i++)
			{
				if (textSpriteList[i].text == text)
				{
					w = textSpriteList[i].jTexture.Width * scaleX;
					h = textSpriteList[i].jTexture.Height * scaleY;
					return true;
				}
			}			
			return false;
		}
		/// <summary>
		/// Queues the first matching string at x, y with only the height scaled, and returns the
		/// unscaled width, or 0 if the string is unknown.
		/// </summary>
		public int printf(string text, int x, int y,  UIColor colr)
		{
			
			float scaleY = (float)Globals.screenHeight / Globals.actualScreenHeight;
			for (int i =0; i < index; i++)
			{
				if (textSpriteList[i].text == text)
				{
						textSpriteList[i].addSprite( x, y,
						textSpriteList[i].jTexture.Width, textSpriteList[i].jTexture.Height * scaleY,
						colr , 0);
					return textSpriteList[i].jTexture.Width;
				}
			}			
			return 0;
		}
		
		/// <summary>
		/// Prints one character at a time, advancing x by each character's width, so each character
		/// must have been rendered on its own first. An unknown character adds 0, and the next one
		/// overlaps it. Returns the total width.
		/// </summary>
		public int printfNumberString(string text, int x, int y,  UIColor colr)
		{
			int x0 = x;
			for (int cindex =0; cindex < text.Length; cindex++)
			{
				string s1 = text.Substring(cindex, 1);
				x += printf (s1, x,  y, colr);	
			}
			
			return x - x0;
			
		}

		public void draw()
		{
			for (int i =0; i < index; i++)
			{
						textSpriteList[i].drawSpriteList();
			}
			
			
		}

		public void zoom(float z)
		{
			for (int i =0; i < index; i++)
			{
				textSpriteList[i].setZoom(z, z);
			}
		}
		
		/// <summary>
		/// Draws the text onto a transparent image sized by the font and converts colour channels
		/// from 0–1 to 0–255 by truncation (0.8 gives 204). It then copies the pixels into a
		/// texture and appends a sprite bank for it at index.
		/// </summary>
		public Texture2D createTextureFromTextString(int ID, string text, ref Font f, UIColor colr)
		{
			int width = f.GetTextWidth(text);
			int height = f.Metrics.Height;
			Image image = new Image(ImageMode.Rgba, new ImageSize(width, height), new ImageColor(0, 0, 0, 0));
			
			image.DrawText(text, new ImageColor((int)(colr.R * 255), (int)(colr.G * 255), (int)(colr.B * 255), (int)(colr.A * 255)), f, new ImagePosition(0, 0)); 
			Texture2D tex = new Texture2D(width, height, false, PixelFormat.Rgba);
			tex.SetPixels(0, image.ToBuffer());	
			image.Dispose();	
			talvanixSpriteBank spriteBank = new talvanixSpriteBank ();
			spriteBank.ID = ID;
			spriteBank.text = text;
				spriteBank.create(tex, 10);			
			textSpriteList[index++] = spriteBank;
			
			return tex;
		}
	}


	/// <summary>
	/// Stores raw bytes for up to 100 files keyed by path; a 101st load throws.
	/// </summary>
	public static class textureBank
	{
		public static int count = 0;
		public static byte[][] t;
		public static string[] name;
		
		public static void init()
		{
			t = new byte[100][];
			name = new string[100];
			count = 0;
		}
		public static void loadTexture(string tName)
		{
			name[count] = tName;
			t[count] = System.IO.File.ReadAllBytes (tName);
		
			count++;
			
			jConsole.WriteLine ("loaded:" + tName);
			FileAccess.fileLoadComplete();
			
		}
		/// <summary>
		/// Linear search by exact path; returns null when that path was not loaded.
		/// </summary>
		public static byte[] getTexture(string tName)
		{
			//locate the texture to return - based on name...
			for (int i=0; i < count; i ++)
			{
				if (name[i]==tName)
				{
					return t[i];
				}
				
			}
			
			return null;
		}
		
	}
	
	public static class iconBank
	{
		public static int count = 0;
		public static talvanixSpriteBank[] iconSpriteList = null;
		public static byte[][] t;
		
		/// <summary>
		/// Reads every icon file's bytes in sorted name order, one progress step each; an icon's
		/// slot number is its file's sorted position.
		/// </summary>
		public static void init()
		{
			string path = Globals.LoadRootFolder + "FinalGraphics/icons";
			jConsole.WriteLine ("iconpath:"  + path);
			string[] files = FileAccess.getFilesInFolder (path);
			
			iconSpriteList = new talvanixSpriteBank[files.Length];
			count = files.Length;
			t = new byte[files.Length][];
			
			for (int i=0; i < files.Length;i++)
			{
				string s = files[i];
				jConsole.WriteLine ("file:" + s);
				t[i] = System.IO.File.ReadAllBytes (s);
				
				FileAccess.fileLoadComplete();
				
				
			}
		}


		/// <summary>
		/// Builds one texture and sprite bank per stored byte array on the caller's thread; init
		/// must have filled t first.
		/// </summary>
		public static void patchTextures()
		{
			talvanixSpriteBank s;
			for (int i=0; i < count; i ++)
			{
				Texture2D tex = new Texture2D(t[i], false, PixelFormat.Rgba);
				s = new talvanixSpriteBank ();
				s.create(tex, 64);
				iconSpriteList[i] = s;
			}
		}
	}


}
