/*
 * Sets up shared rendering resources and the default live-play data, and drives the glow effect
 * shown when cells play. The constructor builds a plain white texture shared by three sprite
 * banks, pre-renders number textures, and stores a fresh LivePlay into playInfo.dataToSave.
 * addFlash appends a new glow to one list of playInfo.matrixNewGlowBank. processMatrixGlow later
 * takes lists flagged ready, copies matching glows into a caller-owned list, and grows, draws and
 * removes them on each call. filterMatrixView spreads and fades matrixRGBArray colours through
 * their neighbours.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{
	public class matrixPlayer
	{
		/// <summary>
		/// Opaque white. The constructor unpacks it byte by byte into ImageColor: red from bits
		/// 16–23, green 8–15, blue 0–7, alpha 24–31.
		/// </summary>
		uint   argb = 0xFFFFFFFF;
		//==============================
		//matrix Zoom mode
		int width  = Globals.COLOR_RANGE*Globals.COLOR_RANGE;
		/// <summary>
		/// width (COLOR_RANGE squared) and height become the tile grid passed to TextureInfo for
		/// the 32x32 texture.
		/// </summary>
		int height = Globals.COLOR_RANGE;
		//
		// A dirty list of 'glows' that need to be removed:
		public int[] pointX;
		/// <summary>
		/// Per-finger arrays sized by MAX_FINGER_ID; they are only allocated here.
		/// </summary>
		public int[] pointY;

		public bool[] lastDrawStatus;
		public int[] lastDrawType;

		public jSampleButton2[] matrixScreenButton;	// Matrix Selector Screen Buttons.
		public jSampleButton2[] paletteScreenButton; // Sub-Matrix Create Controller Buttons:
		public int buttonCount;

		public List<RackBankInfoList> rackBankInfoList;	// ALL the instruments. These are the master instruments/angles/etc (copied to matrixControllers)

		/// <summary>
		/// The matrix dimensions given to the constructor, which also passes them to
		/// LoadSave.initMatrixList.
		/// </summary>
		public uint xSize;
		public uint ySize;

		public matrixPlayer(uint xS, uint yS, PlaybackInfo playInfo)
		{
			buttonCount = 0;

			pointX = new int[Globals.MAX_FINGER_ID];
			pointY = new int[Globals.MAX_FINGER_ID];
			lastDrawType = new int[Globals.MAX_FINGER_ID];
			for(int i=0; i<lastDrawType.Length; i++)
			{
				lastDrawType[i] = 0;
			}
			lastDrawStatus = new bool[Globals.MAX_FINGER_ID];
			for(int i=0; i<lastDrawStatus.Length; i++)
			{
				lastDrawStatus[i] = false;
			}

			// CREATE an empty 32 x 32 image in memory:
			Image image1 = new Image(ImageMode.Rgba, new ImageSize(32, 32), new ImageColor((int)((argb >> 16) & 0xFF), (int)((argb >> 8) & 0xFF), (int)((argb >> 0) & 0xFF), (int)((argb >> 24) & 0xFF)));

			// turn it into a sprite sheet for texture calls. via a texture
			byte[] buffer = image1.ToBuffer();

			// Built without mipmaps and filled from the image's RGBA buffer. The image can then be
			// disposed, while this texture stays referenced by textureRGB and all three sprite
			// banks.
			Texture2D texture = new Texture2D(32, 32, false, PixelFormat.Rgba);
			texture.SetPixels(0, buffer,0,0,32,32);
			texture.SetFilter(TextureFilterMode.Disabled);

			playInfo.textureRGB = new TextureInfo(texture, new Vector2i(width,height));
			image1.Dispose();

			playInfo.RGBSprites = new talvanixSpriteBank( );
			playInfo.textBank1 = new textBank();
			playInfo.textBank2 = new textBank();

			// All three sprite banks are created from the same white texture with the same size
			// argument.
			playInfo.RGBSprites.create(texture,200);

			playInfo.RGBSmallSprites = new talvanixSpriteBank();
			playInfo.RGBSmallSprites.create(texture,200);

			playInfo.glassButtonSprites = new talvanixSpriteBank();
			playInfo.glassButtonSprites.create(texture,200);

			playInfo.textBank1.init();
			playInfo.textBank2.init();


			// Slots 0 to 9 in both text banks hold the strings "0" to "9", so a slot index equals
			// the digit it shows.
			for(int i=0; i<10; i++)	// the cacheBank size for textBank1 etc.
			{
				playInfo.textBank1.createTextureFromTextString(i,i.ToString(),ref JPGraphics.JPFont_Numbers, new UIColor(1.0f, 1.0f, 1.0f, 1.0f));
				playInfo.textBank2.createTextureFromTextString(i,i.ToString(),ref JPGraphics.JPFont_Numbers, new UIColor(1.0f, 1.0f, 1.0f, 1.0f));
			}

			// Slot 10 differs between the banks: "-" in textBank1, and "TUTORIAL" drawn with the
			// letters font in textBank2.
			playInfo.textBank1.createTextureFromTextString(10,"-",ref JPGraphics.JPFont_Numbers, new UIColor(1.0f, 1.0f, 1.0f, 1.0f));
			playInfo.textBank2.createTextureFromTextString(10,"TUTORIAL",ref JPGraphics.JPFont_Letters, new UIColor(1.0f, 1.0f, 1.0f, 1.0f));

			//=======================

			rackBankInfoList = new List<RackBankInfoList>();
			playInfo.instrumentInfoList = new List<PlaybackInfo.InstrumentInfo>();

			// Order matters: the matrix list is sized first, BPM and deletableFlag are set, then
			// LoadSave.reset runs. Only then is the object published into dataToSave.
			LivePlay localLivePlay = new LivePlay();

			xSize = xS;
			ySize = yS;

			LoadSave.initMatrixList(localLivePlay,xS,yS);
			localLivePlay.BPM = 130;
			localLivePlay.deletableFlag 	= false;
			LoadSave.reset(localLivePlay);//initialize if not loaded.

			playInfo.dataToSave.livePlay = localLivePlay;
		}

		/// <summary>
		/// A negative glowListIndex makes this a no-op. Colour comes from the row: r = y*200, b =
		/// (11-y)*200, g = 0; for example, y = 3 gives r = 600 and b = 1600. Every glow starts at w
		/// = h = 1 and is timed from the shared stopwatch.
		/// </summary>
		public void addFlash(int index, int glowListIndex, uint x, uint y, PlaybackInfo playInfo)
		{
			if(glowListIndex>=0)
			{
				MatrixGlow mg;
				float r = y*200;
				float b = (11-y)*200;
				float g = 0;

				uint cellWidth, cellHeight, xp;

				mg = new MatrixGlow();
				// Edit screen: the glow sits at the centre of cell (x, y). For example, x = 2,
				// cellWidth = 40, xPos = 100 gives 80 + 100 + 20 = 220. The matrix index is kept
				// so processMatrixGlow shows the glow only while that matrix is being edited.
				if(playInfo.EditMatrixScreen)
				{
					cellWidth  = playInfo.dataToSave.livePlay.livePlayCellList[index].cellWidth;
					cellHeight = playInfo.dataToSave.livePlay.livePlayCellList[index].cellHeight;

					mg.x = x*cellWidth;
					mg.x += paletteDisplayInfo.xPos;
					mg.y = (uint)(y*cellHeight);
					mg.y += paletteDisplayInfo.yPos;
					mg.x += cellWidth/2;
					mg.y += cellHeight/2;

					mg.index   = index;
				}
				else
				{
					uint width 		= paletteDisplayInfo.width;
					uint height 	= paletteDisplayInfo.height;

					cellWidth = width/8;
					cellHeight = height/4;

					uint preSetCellX = playInfo.dataToSave.livePlay.livePlayCellList[index].number % 8;
					uint preSetCellY = playInfo.dataToSave.livePlay.livePlayCellList[index].number / 8;
					mg.x = preSetCellX*cellWidth;
					mg.y = preSetCellY*cellHeight;
					mg.x += paletteDisplayInfo.xPos;
					mg.x -= (uint)paletteDisplayInfo.zoomCurrentPosX;
					mg.x += (uint)(Globals.screenWidth/2);
					mg.y += paletteDisplayInfo.yPos;
					mg.y -= (uint)paletteDisplayInfo.zoomCurrentPosY;
					mg.y += (uint)(Globals.screenHeight/2);

					// Random jitter of (rnd % cellWidth)/2 + cellWidth/4 keeps the glow in the
					// tile's middle half; for example, cellWidth 100 gives an offset from 25 to
					// 74.
					xp = (uint)(Globals.rnd.Next() % cellWidth);
					xp /= 2;
					xp += cellWidth/4;
					mg.x += xp;

					xp = (uint)(Globals.rnd.Next() % cellHeight);
					xp /= 2;
					xp += cellHeight/4;
					mg.y += xp;


					// Index -1 lets the glow pass processMatrixGlow's filter whatever matrix is
					// being edited, and it gets the shorter expand time.
					mg.index   = -1;
				}
				mg.ox = x;				// original unscaled x.
				mg.oy = y;				// original unscaled y.
				mg.w = 1;
				mg.h = 1;
				mg.r = r;
				mg.b = b;
				mg.g = g;
				mg.initMS = playInfo.stopwatch.ElapsedMilliseconds;
				mg.currentMS = mg.initMS;

				// Appended whatever the list's current status is.
				playInfo.matrixNewGlowBank.glowList[glowListIndex].list.Add(mg);
			}
		}
		/// <summary>
		/// For each sprite sheet i, loads SpriteSheets/layer{i}/layer{i}.sprites and layer{i}.png
		/// under LoadRootFolder. For example, i = 2 reads "SpriteSheets/layer2/layer2.png".
		/// </summary>
		public void patchTextures(PlaybackInfo playInfo)
		{
			for(int i=0; i<playInfo.spriteSheets.Length; i++)
			{
				//
				// Prepare the sprite sheets
				//
				jConsole.WriteLine("========== Loading Sprite Sheet:" + i + " ===========");
				string spriteFile = Globals.LoadRootFolder + "SpriteSheets/layer" + i + "/layer"+i+".sprites";
				string textureFile = Globals.LoadRootFolder + "SpriteSheets/layer" + i + "/layer"+i+".png";

				jConsole.WriteLine("texture File:" + textureFile);
				jConsole.WriteLine("sprite File:" + spriteFile);

				playInfo.spriteSheets[i].SpriteParserInit(spriteFile,textureFile,300);
			}
		}
		/// <summary>
		/// Copies ready glows whose index matches the edited matrix (editMatrixIndex), or whose index
		/// is -1, into processGlowList, then marks each ready list processed. Glows for other matrices
		/// are discarded. It then grows each glow by 40 per frame until the expand time passes,
		/// shrinks it by 40 after that, and removes it once w drops below 1.
		/// </summary>
		public void processMatrixGlow(PlaybackInfo playInfo, List<MatrixGlow> processGlowList)
		{
			for(int i=0; i<playInfo.matrixNewGlowBank.glowList.Count; i++)	// DEFAULT NUMBER OF TASKS
			{
				// Lists not flagged ready are skipped and keep their glows. A ready list is
				// flagged processed below, but its glows are not removed from it here.
				if(playInfo.matrixNewGlowBank.glowList[i].status == playInfo.matrixNewGlowBank.GlowList_ReadyToProcess)
				{
					for(int j=0; j<playInfo.matrixNewGlowBank.glowList[i].list.Count; j++)
					{
						MatrixGlow mg;
						MatrixGlow source = playInfo.matrixNewGlowBank.glowList[i].list[j];
						// Only position, size, timing and index are copied into the new glow;
						// colour and ox/oy stay with the source.
						if(source.index == playInfo.editMatrixIndex || source.index==-1)
						{
							mg = new MatrixGlow();
							mg.index = source.index;
							mg.x    = source.x;
							mg.y    = source.y;
							mg.w    = source.w;
							mg.h    = source.h;
							mg.initMS	= source.initMS;
							mg.currentMS = source.currentMS;

							// sGlowIndex is static, so it is shared by every instance and cycles 0
							// to 31 through the &31 mask: after 31 comes 32, which masks to 0.
							mg.spriteIndex = sGlowIndex;
							sGlowIndex++;
							sGlowIndex = (sGlowIndex&31); // 0 to 31

							processGlowList.Add(mg);
							// On the edit screen, glows tied to a matrix also write their colour
							// into matrixRGBArray at the unscaled cell (ox, oy). filterMatrixView
							// then spreads that colour to the neighbouring cells.
							if(playInfo.EditMatrixScreen)
							{
								if(source.index>=0)
								{
									MatrixInfo mi = playInfo.dataToSave.livePlay.livePlayCellList[source.index];
									playInfo.matrixRGBArray[source.ox,source.oy].r = source.r;
									playInfo.matrixRGBArray[source.ox,source.oy].g = source.g;
									playInfo.matrixRGBArray[source.ox,source.oy].b = source.b;
								}
							}
						}
					}
					playInfo.matrixNewGlowBank.glowList[i].status = playInfo.matrixNewGlowBank.GlowList_Processed;
				}
			}


			for(int i=0; i<processGlowList.Count; i++)
			{
				// The glow's age in milliseconds since addFlash created it.
				long ms = playInfo.stopwatch.ElapsedMilliseconds - processGlowList[i].initMS;
				// Stepping i back after RemoveAt stops the element that shifts into slot i from
				// being skipped.
				if(processGlowList[i].w<1)
				{
					processGlowList.RemoveAt(i);
					i--;
				}
				else
				{
					// The drawn size is at least 2, and half of it is subtracted from x and y to
					// centre the sprite. For example, w = 81 gives an offset of 40.
					int drawSizeW = processGlowList[i].w;
					if(drawSizeW<2)
					{
						drawSizeW = 2;
					}

					int xOffset = drawSizeW;
					// offset back to the correct point.
					xOffset /= 2;

					UIColor c;

					c = new UIColor(1.0f, 1.0f, 1.0f, 0.2f);

					// Drawn on sheet 4 as a white circle at alpha 0.2. The size change happens
					// after drawing, so a new glow is first drawn at size 2.
					Globals.playInfo.spriteSheets[4].addSprite("Circle3",  	(int)(processGlowList[i].x) -xOffset,	// layer 4 is transparency layer
												  (int)(processGlowList[i].y) -xOffset,
												  (uint)drawSizeW,
												  (uint)drawSizeW,
												  c,
												  0.0f);



					// 250 or 125 ms to get to center brightest.
					float ms_max_per_expand = 250.0f;
					if(processGlowList[i].index==-1)
					{
						ms_max_per_expand = ms_max_per_expand/2.0f;
					}
					// The change is 40 per call, not per millisecond, so the peak size depends on
					// how often this runs. A glow that reaches 121 then shrinks to 81, 41, 1 and
					// -39, and is removed on the call after that.
					if(ms < ms_max_per_expand)
					{
						processGlowList[i].w += 40;
					}
					else
					{
						processGlowList[i].w-=40;
					}
				}
			} // for each glow.
		}

		private static int sGlowIndex = 0; // increments by one.
		/// <summary>
		/// Reads the colour at (x+xOffset, y+yOffset) into slot c_offset. If that point lies
		/// outside 0..xs-1 or 0..ys-1, the centre cell's own colour is used instead; for example, x
		/// = 0 with xOffset -1 reads (0, y). Edge cells therefore count their own colour more than
		/// once.
		/// </summary>
		private void getMatrixColours(uint x, uint y, int xOffset, int yOffset, uint xs, uint ys, int c_offset,
									  ref float[] fr, ref float[] fg, ref float[] fb, PlaybackInfo playInfo)
		{
			int _y = (int)y + yOffset;
			int _x = (int)x + xOffset;

			MatrixInfo mi = playInfo.dataToSave.livePlay.livePlayCellList[playInfo.editMatrixIndex];

			if((_y>=0) && (_y < ys) && (_x>=0) && (_x < xs))
			{
				fr[c_offset] = playInfo.matrixRGBArray[_x,_y].r;
				fg[c_offset] = playInfo.matrixRGBArray[_x,_y].g;
				fb[c_offset] = playInfo.matrixRGBArray[_x,_y].b;
			}
			else
			{
				fr[c_offset] = playInfo.matrixRGBArray[x,y].r;
				fg[c_offset] = playInfo.matrixRGBArray[x,y].g;
				fb[c_offset] = playInfo.matrixRGBArray[x,y].b;
			}
		}

		/// <summary>
		/// Sums each cell with its 8 neighbours (9 values) and scales by 0.07, so a uniform area of
		/// value v becomes 0.63v on each call and fades away. Results go to Globals.tmpArray first,
		/// so every read sees only unfiltered values. Both arrays must cover at least xs by ys.
		/// </summary>
		public void filterMatrixView(PlaybackInfo playInfo, uint xs, uint ys)
		{
			float[] fr = new float[8];
			float[] fg = new float[8];
			float[] fb = new float[8];

			MatrixInfo mi = playInfo.dataToSave.livePlay.livePlayCellList[playInfo.editMatrixIndex];

			float r, g, b;
			int n;
			for(uint y=0; y<ys; y++)
			{
				for(uint x=0; x<xs; x++)
				{
					n = 0;
					// The eight offsets fill slots 0 to 7, leaving n = 8 for the summing loop.
					getMatrixColours(x,y,  -1,  -1, xs, ys, n, ref fr, ref fg, ref fb, playInfo); n++;
					getMatrixColours(x,y,   0,  -1, xs, ys, n, ref fr, ref fg, ref fb, playInfo); n++;
					getMatrixColours(x,y,   1,  -1, xs, ys, n, ref fr, ref fg, ref fb, playInfo); n++;
					getMatrixColours(x,y,  -1,   0, xs, ys, n, ref fr, ref fg, ref fb, playInfo); n++;
					getMatrixColours(x,y,   1,   0, xs, ys, n, ref fr, ref fg, ref fb, playInfo); n++;
					getMatrixColours(x,y,  -1,   1, xs, ys, n, ref fr, ref fg, ref fb, playInfo); n++;
					getMatrixColours(x,y,   0,   1, xs, ys, n, ref fr, ref fg, ref fb, playInfo); n++;
					getMatrixColours(x,y,   1,   1, xs, ys, n, ref fr, ref fg, ref fb, playInfo); n++;

					r = playInfo.matrixRGBArray[x,y].r;
					g = playInfo.matrixRGBArray[x,y].g;
					b = playInfo.matrixRGBArray[x,y].b;

					for(int i=0; i<n; i++)
					{
						r+= fr[i];
						g+= fg[i];
						b+= fb[i];
					}

					r *= 0.07f;
					g *= 0.07f;
					b *= 0.07f;

					Globals.tmpArray[x][y].r = r;
					Globals.tmpArray[x][y].g = g;
					Globals.tmpArray[x][y].b = b;
				}
			}
			//temp. copy local to real
			for(int y=0; y<ys; y++)
			{
				for(int x=0; x<xs; x++)
				{
					// Any channel below 0.01, negatives included, is set to exactly 0, so fading
					// glows end at true black instead of shrinking forever.
					if(Globals.tmpArray[x][y].r < 0.01f)
					{
						Globals.tmpArray[x][y].r = 0;
					}
					if(Globals.tmpArray[x][y].g < 0.01f)
					{
						Globals.tmpArray[x][y].g = 0;
					}
					if(Globals.tmpArray[x][y].b < 0.01f)
					{
						Globals.tmpArray[x][y].b = 0;
					}

					playInfo.matrixRGBArray[x,y].r = Globals.tmpArray[x][y].r;
					playInfo.matrixRGBArray[x,y].g = Globals.tmpArray[x][y].g;
					playInfo.matrixRGBArray[x,y].b = Globals.tmpArray[x][y].b;

				}
			}
		}
	}
}
