/*
 * Reads a text sprite-sheet description into a list of SpriteInfo records and draws regions of one
 * texture through a talvanixSpriteBank. The texture overload of SpriteParserInit loads the texture
 * and stores its pixel size before parsing, because every parsed position and size is divided by
 * that size. Each entry spans seven lines: name, an ignored line, an "xy" line, a "size" line, two
 * skipped lines and a final line that commits it. The addSprite methods find an entry by name or
 * index and pass its texture rectangle, optionally cropped, to the bank.
 */
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.UI;
using System.IO;
using System.Text.RegularExpressions;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace MusicMatrix
{
	public class SpriteBank {
		
		public SpriteBank() {
			
		}
	}
	
	/// <summary>
	/// Holds one entry's pixel rectangle (x, y, w, h) and the same rectangle as fractions of the
	/// texture size (nx, ny, nw, nh), which keep their default 0 until parsing fills them.
	/// </summary>
	public class SpriteInfo {
		public string spriteName;
		public int x;
		public int y;
		public int w;
		public int h;
		public float nx;
		public float ny;
		public float nw;
		public float nh;

        public SpriteInfo()
        {
            x = 0;
            y = 0;
            w = 0;
            h = 0;
        }
		public SpriteInfo(string name) {
            jConsole.WriteLine("sprite name: " + name);
			spriteName = name;
            x = 0;
            y = 0;
            w = 0;
            h = 0;
		}
	}
	
	public class SpriteParser {
        public static int error = -1;
        /// <summary>
        /// Matches two leading spaces, the label, then two integers captured as groups 2 and 4; the
        /// $ anchor means nothing may follow the second number on the line.
        /// </summary>
        private static string rxXYLine = "(\\  xy: )(\\d+)(\\, )(\\d+)$";
        private static string rxSizeLine = "(\\  size: )(\\d+)(\\, )(\\d+)$";

        public string[] name;
        public int numSprites;
        /// <summary>
        /// Entries keep file order, so a sprite's index is its position in the description file and
        /// stays valid because entries are only ever appended.
        /// </summary>
        private List<SpriteInfo> spriteList; 
        /// <summary>
        /// Carries the entry being built from one loop iteration to the next while the state
        /// machine walks its lines.
        /// </summary>
        private SpriteInfo currentSprite;
        public talvanixSpriteBank spriteTexture;
        private int width;
        private int height;
		
		public SpriteParser() {
            name = new string[50];
            numSprites = 0;
            spriteList = new List<SpriteInfo>();
		}
		/// <summary>
		/// The texture must be created first so width and height are set before processSpriteSheet
		/// divides by them; maxSprites is handed to the bank's create call.
		/// </summary>
		public int SpriteParserInit(string fileName, string textureFileName, int maxSprites) {
            Texture2D texture;
            
            texture = new Texture2D(textureBank.getTexture(textureFileName), false, Sce.PlayStation.Core.Graphics.PixelFormat.Rgba);
            spriteTexture = new talvanixSpriteBank();
            spriteTexture.create(texture, maxSprites);
            width = spriteTexture.jTexture.Width;
            height = spriteTexture.jTexture.Height;
            return processSpriteSheet(fileName);
		}
        public int SpriteParserInit(string fileName)
        {
            return processSpriteSheet(fileName);
        }

        /// <summary>
        /// Returns the running numSprites, which is never reset, so a second parse adds to the
        /// earlier count and list.
        /// </summary>
        public int processSpriteSheet(string fileName)
        {

            using (StreamReader fp = File.OpenText(fileName))
            {
                // The first four lines are a header; a file with fewer than four lines returns
                // error with nothing added.
                for (int i = 0; i < 4; i++)
                {
                    string line = fp.ReadLine();
                    if (line == null)
                    {
                        return error;
                    }
                }
                string aLine = "";
                int state = 0;
                // If the file ends before an entry's seventh line, that entry is dropped; on a
                // failed match the method returns error, yet entries committed earlier stay in the
                // list.
                while ((aLine = fp.ReadLine()) != null)
                {
                    switch (state)
                    {
                        case 0:
                            // The whole line, including any surrounding spaces, becomes the name
                            // that getSpriteIndex later compares exactly.
                            currentSprite = new SpriteInfo(aLine);
                            state++;
                            break;
                        case 1: // rotated ignore
                        case 4:
                        case 5:
                            state++;
                            break;
                        case 2:
                            Match mxy = Regex.Match(aLine, rxXYLine, RegexOptions.Multiline);
                            if (mxy.Success)
                            {
                                // The digits are captured as \d+, so a value longer than int
                                // allows makes int.Parse throw OverflowException instead of
                                // returning error.
                                currentSprite.x = int.Parse(mxy.Groups[2].Value);
                                currentSprite.y = int.Parse(mxy.Groups[4].Value);

                                // Pixel positions are divided by the texture size into 0..1
                                // texture coordinates; e.g. x 256 on a 1024-wide texture gives
                                // 0.25. SpriteParserInit(fileName) leaves width and height 0, which
                                // gives no usable values.
                                currentSprite.nx = (float)currentSprite.x / width;
                                currentSprite.ny = (float)currentSprite.y / height;
                            }
                            else
                            {
                                return error;
                            }
                            state++;
                            break;

                        case 3:
                            Match msi = Regex.Match(aLine, rxSizeLine, RegexOptions.Multiline);
                            if (msi.Success)
                            {
                                currentSprite.w = int.Parse(msi.Groups[2].Value);
                                currentSprite.h = int.Parse(msi.Groups[4].Value);
                                // Same scaling as the position, e.g. w 128 on a 1024-wide texture
                                // gives nw 0.125.
                                currentSprite.nw = ((float)currentSprite.w) / width;
                                currentSprite.nh = ((float)currentSprite.h) / height;
                                
                                
                                
                            }
                            else
                            {
                                return error;
                            }
                            state++;
                            break;
                        // This line's content is not read; reaching it commits the entry and
                        // restarts at state 0 for the next name.
                        case 6:
                            jConsole.WriteLine("name:" + currentSprite.spriteName);
                            jConsole.WriteLine("added sprite: " + currentSprite.x + "/" + currentSprite.y + "/" + currentSprite.w + "/" + currentSprite.h);
                            spriteList.Add(currentSprite);
                            numSprites++;
                            state = 0;
                            break;
                        default:
                            break;
                    }
                }
            }
            return numSprites;
		}
		
		/// <summary>
		/// Draws the whole sprite region by passing offset 0 and range 1 on both axes; an unknown
		/// name is logged and reported as false.
		/// </summary>
		public bool addSprite(string name, int x, int y, uint w, uint h, UIColor colr, float rotate) {
			int index = getSpriteIndex(name);
			if(index == -1) {
                jConsole.WriteLine("ERROR: " + name + " not found in sprite list");
				return false;
			}
            return addSpriteUsingIndex(index, x, y, w, h, 0.0f, 1.0f, 0.0f, 1.0f, colr, rotate);
		}
        public bool addSprite(int index, int x, int y, uint w, uint h, UIColor colr, float rotate)
        {

            return addSpriteUsingIndex(index, x, y, w, h, 0.0f, 1.0f, 0.0f, 1.0f, colr, rotate);
        }

        /// <summary>
        /// Linear scan by exact string match; with duplicate names the first entry in file order
        /// wins, and -1 means not found.
        /// </summary>
        public int getSpriteIndex(string name)
        {

            for (int i = 0; i < spriteList.Count; i++)
            {
                if (spriteList[i].spriteName == name)
                {
                    return i;
                }
            }
            return -1;

        }

        /// <summary>
        /// Like addSprite by name but with cropping fractions, and it returns false silently when
        /// the name is missing.
        /// </summary>
        public bool addSpriteResize(string name, int x, int y, uint w, uint h, float ox, float ow, float oy, float oh, UIColor colr, float rotate)
        {

            int index = getSpriteIndex(name);
            if (index == -1)
            {
                return false;
            }
            return addSpriteUsingIndex(index, x, y, w, h, ox, ow, oy, oh, colr, rotate);

        }
		
		/// <summary>
		/// An index outside the list, including -1, makes spriteList[i] throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public bool addSpriteUsingIndex(int i,int x, int y, uint w, uint h, float ox, float ow, float oy, float oh, UIColor colr, float rotate)
        {
            float xpos = spriteList[i].nx;
            float xsize = spriteList[i].nw;
            float ypos = spriteList[i].ny;
            float ysize = spriteList[i].nh;

            float orgxsize = xsize;
            float orgysize = ysize;

            // ox = offsetx,ow = widthrange
            xpos += ox * orgxsize;
            ypos += oy * orgysize;
            // ow and oh act as the far edge measured from the sprite's start, not a width: with nx
            // 0.25, nw 0.1, ox 0.2, ow 0.9, xpos becomes 0.27 and xsize 0.07, so the range is 0.27
            // to 0.34.
            xsize -= (1 - ow) * orgxsize;
            ysize -= (1 - oh) * orgysize;
            ysize -= oy * orgysize;
            xsize -= ox * orgxsize;

            // The vertical texture coordinates are passed with the bottom edge (ypos + ysize)
            // before the top edge (ypos).
            spriteTexture.addSprite(x, y, w, h, xpos, xpos + xsize, ypos + ysize, ypos, colr, rotate);
            	
			return true;
		}
		

		
		/// <summary>
		/// Returns the stored object itself, so changing its fields changes what later addSprite
		/// calls draw.
		/// </summary>
		public SpriteInfo SpriteParserGetSpriteInfo(int index) {
			return spriteList[index];
		}

	} // End of Sprite Parser
	
	/// <summary>
	/// Pairs a newly created UI Label with a vertical offset starting at 0 and a flag starting
	/// true.
	/// </summary>
	public class creditLabelInfo {
		public float YOffset;
		public bool status;
		public Label label;

        public creditLabelInfo()
        {
            YOffset = 0;
            status = true;
            label = new Label();

        }
	}
	
}// End of Namespace
