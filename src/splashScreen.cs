/*
 * Runs the startup splash as a state machine that update and render advance once per frame.
 * screenNum steps through screens 0, 1 and 2. screenMode moves each screen through fade-in (0),
 * hold (1) and fade-out (2), and modeTime gives the length of each phase in milliseconds. Screen 1
 * draws its texture as strips that slide into place, using two half-size render targets in turn to
 * leave a trail. FileAccess.loadAllData runs during every hold and fade-out, and screen 2 waits
 * for it. init must run first, and update returns false once screen 2 has faded out and its
 * resources are freed.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base; // for Node renderer

using Sce.PlayStation.Core.Environment;
using System.Diagnostics;

using Sce.PlayStation.Core.Input; // for touch events and tap and drag


namespace MusicMatrix {
	public static class splashScreen {

		/// <summary>
		/// Holds -1 until the first update. 0, 1 and 2 select a screen, and reaching 3 ends the
		/// sequence.
		/// </summary>
		public static int screenNum = 0;
		public static int screenMode = 0;
		
		/// <summary>
		/// The length of the current phase. scale is the elapsed time divided by modeTime.
		/// </summary>
		public static long modeTime = 0;
		/// <summary>
		/// When true, the next update advances the state machine. It is set again as soon as scale
		/// reaches 1.
		/// </summary>
		public static bool triggerNext = true;

		public const int LOGO_LINES = 50;
		
		public static Texture2D[] splashTexture;
		
		public static float splashProgress = 0;
		public static float splashDisplayProgress = 0;
		public static float lastTimeMs = 0;
		public static long startTimeLoadingMs = 0;
		
		public static long initialMS = 0;
		
		public static bool justLoaded = false;
		
		public static Stopwatch splashTimer = null;
		
		public static Sce.PlayStation.HighLevel.GameEngine2D.Scene scene = null;
		
		public static Random rnd = new Random(0);

		public static talvanixSpriteBank background = null;
		
		public static talvanixSpriteBank filterBackground = null;
		public static talvanixSpriteBank filterBackground2 = null;

		/// <summary>
		/// Vertical offsets for LOGO_LINES - 1 strips. Each one decays toward 0 while screen 1 is
		/// shown.
		/// </summary>
		public static float[] displayArray = null;
		/// <summary>
		/// Grows by 0.2 per update on screen 1 and shrinks the 40 - pp divisor, so the strips
		/// settle faster and faster.
		/// </summary>
		public static float pp = 0;
		
		/// <summary>
		/// Stays true after a strip pass only when every offset is within 0.1 of zero.
		/// </summary>
		public static bool done = false;
		public static float fade = 0;
		
		public static Texture2D tex, tex2;
		public static FrameBuffer fb, fb2;
		public static int fX = 0;
		public static int fY = 0;
		
		public static float scale = 0;
		/// <summary>
		/// Timer reading at the moment the strips first settled. 0 means they have not settled yet.
		/// </summary>
		public static float doneTime = 0;
		
		/// <summary>
		/// 0 only until the first render finishes, so Director's Update, Render and PostSwap run on
		/// that call alone.
		/// </summary>
		public static int c = 0;
		
		public static float c1 = 0.02f;
		
		/// <summary>
		/// Picks which render target this frame draws into. The other target holds the previous
		/// frame.
		/// </summary>
		public static bool sFlip = false;
		
		public static bool init() {
			displayArray = new float[LOGO_LINES-1];
			int i;
			for (i=0;i<(LOGO_LINES-1);i++) {
				displayArray[i] = 0;
			}
			
			// A coin flip starts each strip 500..599 or -600..-501 units away from its rest place.
			// The fixed seed 0 gives the same pattern every run.
			for (i=0;i<(LOGO_LINES-1);i++) {
				float r = rnd.Next(2);
				if (r == 1) {
					r = rnd.Next(100);
					r += 500;
				} else {
					r = rnd.Next(100);
					r -= 600;
				}
				displayArray[i] = r;
			}
		
			
			scene = new Sce.PlayStation.HighLevel.GameEngine2D.Scene();
            scene.Camera.SetViewFromViewport();
            Director.Instance.RunWithScene(scene, true);
			
			// load splash
			splashTexture = new Texture2D[3];
			
			Texture2D myTex0 = new Texture2D(Globals.LoadRootFolder + "FinalGraphics/sce_presents.png", false, PixelFormat.Rgba); 
			splashTexture[0] = myTex0;
			
			background = new talvanixSpriteBank();
			
			fX = Globals.screenWidth/2;
			fY = Globals.screenHeight/2;
			filterBackground = new talvanixSpriteBank();
			// Both targets are half the design screen on each side and can be rendered into.
			tex = new Texture2D(fX, fY, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
			filterBackground.create(tex, 1);
			
			filterBackground2 = new talvanixSpriteBank();
			tex2 = new Texture2D(fX, fY, false, PixelFormat.Rgba, PixelBufferOption.Renderable);
			filterBackground2.create(tex2, 1);
			
			scale = 0;
			// Starting in mode 2 with screen -1 sends the first update through the advance branch.
			// That lands on screen 0 in fade-in and starts the timer.
			screenNum = -1;
			screenMode = 2;
			
			initialMS = 0;
			triggerNext = true;
			
			splashTimer = new Stopwatch();
			
			for (int i1=0;i1<Globals.textArray.Length;i1++) {
				scene.AddChild(Globals.textArray[i1], 1);
			}
			
			// Both targets are cleared to opaque black. Then the previous framebuffer and the
			// full-screen viewport are put back, so drawing after init goes to the screen again.
			FrameBuffer oldFb = Globals.graphics.GetFrameBuffer();
			
			fb = new FrameBuffer();
			fb.SetColorTarget(tex, 0);
			Globals.graphics.SetFrameBuffer(fb);
			Globals.graphics.SetClearColor(new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
			Globals.graphics.SetViewport(0, 0, fX, fY);
			Globals.graphics.Clear();
			
			fb2 = new FrameBuffer();
			fb2.SetColorTarget(tex2, 0);
			Globals.graphics.SetFrameBuffer(fb2);
			Globals.graphics.SetViewport(0, 0, fX, fY);
			Globals.graphics.Clear();
			
			Globals.graphics.SetFrameBuffer(oldFb);
			Globals.graphics.SetViewport(0, 0, Globals.actualScreenWidth, Globals.actualScreenHeight);
			
			return true;
		}
		
		public static void close() {
			for (int i1=0;i1<Globals.textArray.Length;i1++) {
				scene.RemoveChild(Globals.textArray[i1], false);
			}
		}

		public static bool update() {
			
			if (triggerNext == true) {
				triggerNext = false;
				initialMS = splashTimer.ElapsedMilliseconds;
				
				// Fade-in is followed by a 2000 ms hold. On screen 2, the start of that hold is
				// also recorded as the start of loading and of the progress-bar clock.
				if (screenMode == 0) {
					
					if (screenNum != 2) {
					screenMode = 1;
					modeTime = 2000;
					} else {
						startTimeLoadingMs = splashTimer.ElapsedMilliseconds;
						lastTimeMs = splashTimer.ElapsedMilliseconds;
						screenMode = 1;
						modeTime = 2000;
					}
					
				} else if (screenMode == 1) {
					
					// Leaving the hold on screen 2 initializes UISystem and sets the clear color
					// before the final fade-out.
					if (screenNum == 2) {
						UISystem.Initialize(Globals.graphics);
						initialMS = splashTimer.ElapsedMilliseconds;
						Globals.graphics.SetClearColor(new Sce.PlayStation.Core.Vector4(0.01953125f, 0.15625f, 0.41015625f, 1.0f));
						

					}
					screenMode = 2;
					modeTime = 500;
				} else if (screenMode == 2) {
				
					// After a fade-out, move to the next screen. Its fade-in lasts 2000 ms unless
					// a branch below changes that.
					screenNum ++;
					modeTime = 2000;
					
					// Screen 3 means the sequence is over: the scene's children are removed, the
					// timer stops, the last texture is freed, and false tells the caller to stop.
					if (screenNum >= 3) {
						
						scene.RemoveAllChildren(true);
						splashTimer.Stop();
						splashTexture[0].Dispose();
						GC.Collect();
						return false;
					}
					
					if (screenNum == 1) {
						splashTexture[0].Dispose();
						GC.Collect();
						Texture2D myTex = new Texture2D(Globals.LoadRootFolder + "FinalGraphics/RDLogo.png", false, PixelFormat.Rgba);
						splashTexture[0] = myTex;
						modeTime = 3000;
					
					} else if (screenNum == 2) {
						// The render targets are freed here because only screen 1 draws through
						// them.
						splashTexture[0].Dispose();
						tex.Dispose();
						tex2.Dispose();
						fb.Dispose();
						fb2.Dispose();
						Texture2D myTex = new Texture2D(Globals.LoadRootFolder + "FinalGraphics/TitleScreen.png", false, PixelFormat.Rgba);
						splashTexture[0] = myTex;
						
					}
					
					screenMode = 0;
					// The timer starts only when screen 0 begins, so it reads 0 while init and the
					// first advance run.
					if (screenNum == 0) {
						splashTimer.Start();
					}
					
					// Screen 1 is the only screen that adds one sprite per strip. Its bank gets
					// LOGO_LINES + 1 as the second argument where the others get 1.
					if (screenNum != 1) {
						background.create(splashTexture[0], 1);							
					} else {
						background.create(splashTexture[0], LOGO_LINES + 1);						
					}
					
					
				}
			}
			
			bool status = true;
			if (screenMode >= 1) {
				// splashProgress is updated through ref. On screen 2, initialMS is reset every
				// frame while loading continues, which holds the phase clock at zero, so the hold
				// cannot end before loading does. On the first frame after loading finishes, the
				// time spent loading is taken off modeTime, with 1 as the floor. For example, 2000
				// - 1500 leaves 500 ms, while 2000 - 2500 gives 1.
				status = FileAccess.loadAllData(ref splashProgress);
				if (screenNum == 2) {
								
							if (status == false) {
								initialMS = splashTimer.ElapsedMilliseconds;
							} else if (justLoaded == false) { 
								justLoaded = true;
								modeTime -= splashTimer.ElapsedMilliseconds - startTimeLoadingMs;
								if (modeTime < 1) {
									modeTime = 1;
								}
							}
				}
				
				
			} 

			// For example, 1000 ms into a 2000 ms phase gives a scale of 0.5. Reaching 1 clamps
			// scale and queues the next advance.
			long elapsedMilliseconds = splashTimer.ElapsedMilliseconds - initialMS;
			scale = ((float)elapsedMilliseconds/modeTime);
			if (scale > 1.0f) {
				scale = 1.0f;
				triggerNext = true;
			}
			
			int newW = Globals.screenWidth/2;
			int newH = Globals.screenHeight/2;
			
			int leftX = (Globals.screenWidth-newW)/2;
			int topY = (Globals.screenHeight-newH)/2;
			
			int lineWidth = newW;
			float lineHeight = newH;
			
			// Alpha rises during fade-in, stays at 1 during the hold and falls during fade-out.
			if (screenMode == 2) {
				fade = 1.0f - scale;
			} else if (screenMode == 0) {
				fade = scale;
			} else {
				fade = 1.0f;
			}
			UIColor fader = new UIColor(1,1,1,fade);
			if (screenNum == 2) {
				background.addSprite(0,0,Globals.screenWidth,Globals.screenHeight, fader, 0.0f);
			} else if (screenNum == 1) {
				float totalTime = 0;
				
				// Strip p samples V from p*0.02 to (p+1)*0.02, so the strips cover V 0..0.98. Each
				// strip is moved down by its offset plus p strip heights. It is widened by
				// |offset|*8 on each side and drawn 1 unit taller than fY/50 so neighbouring
				// strips overlap.
				if (screenMode != 2) {
				done = true;
				for (int p = 0;p < LOGO_LINES-1;p++) {	
					
				UIColor colr = fader;
				float startV = 0.02f;
				float endV = startV;
				startV*=p;
				endV*=p + 1;

				newW = fX;
				newH = fY;
				
				leftX = (fX-newW)/2;
				topY =  (fY-newH)/2;
				
				leftX = fX/2;
				topY = fY/2;
				
				lineWidth = newW;
				float adjust = displayArray[p];
				
				
				if (adjust < 0) {
					adjust = -adjust;
				}
				if (adjust < 0.1f) {
					adjust = 0;
				} else {
					done = false;
				}
				leftX -= (int)(adjust*8);
				lineWidth += (int)(adjust*16);
				
				topY += (int)displayArray[p];
				
				lineHeight = newH/50.0f;
				lineHeight++;
				
				topY += (int)totalTime;
				
				background.addSprite(leftX,topY,lineWidth,lineHeight,0.0f,1,endV,startV, colr, (adjust/100.0f));
				totalTime += newH/50.0f;
				} // p
				
				if (done && doneTime == 0) {
					doneTime = splashTimer.ElapsedMilliseconds;
				}
				
				} else {
				// flip
				newW = fX;
				newH = fY;
				
				leftX = (Globals.screenWidth-newW)/2;
				topY =  (Globals.screenHeight-newH)/2;
				
				leftX = fX/2;
				topY = fY/2;
				
				lineWidth = newW;
				lineHeight = newH;
				}
				
				// Each nonzero offset moves toward 0 by offset/(40 - pp) and is clamped at 0 so it
				// never changes sign. For example, 550 with pp 0 loses 13.75 and becomes 536.25.
				for (int p = 0;p < LOGO_LINES-1;p++) {
					if (displayArray[p] != 0) {
						float barsTotal = 40.0f - pp;
						float decAmnt = displayArray[p];
						float oldOffset = decAmnt;
						decAmnt /= barsTotal;
						displayArray[p] -= (decAmnt);
						if (oldOffset > 0) {
							if (displayArray[p] < 0) {
								displayArray[p] = 0;
							}
						} else {
							if (displayArray[p] > 0) {
								displayArray[p] = 0;
							}
						}
					}
				}
				
				pp += 0.2f;
	
			} else if (screenNum == 0) {
			
				// Screen 0 draws its texture at its own pixel size, centred on the design screen.
				float x1 = (Globals.screenWidth-background.jTexture.Width)/2;
				float y1 = (Globals.screenHeight-background.jTexture.Height)/2;
				background.addSprite(x1,y1,background.jTexture.Width,background.jTexture.Height,fader,0.0f);
				
			}
			
			// The shown progress eases toward the real progress. Each update it adds the gap times
			// (ms since the last update)/500, kept between 0.01 and 0.05, and it never goes past
			// splashProgress. For example, a gap of 0.4 and 50 ms give 0.04.
			if (splashDisplayProgress < splashProgress || status == false) {
				float timeElapsed = splashTimer.ElapsedMilliseconds-lastTimeMs;
				lastTimeMs = splashTimer.ElapsedMilliseconds;
				timeElapsed /= 500.0f;
				float diff = (splashProgress - splashDisplayProgress);
				float increment = diff * timeElapsed;
				if (increment > 0.05f) {
					increment = 0.05f;
				} else if (increment < 0.01f) {
					increment = 0.01f;
				}
				splashDisplayProgress += increment;
				if (splashDisplayProgress > splashProgress) {
					splashDisplayProgress = splashProgress;
				}
			
				// The bar appears only on screen 2 during hold and fade-out. A black backing spans
				// 80% of the width, and the fill spans 78% times the shown progress.
				if (screenNum == 2 && screenMode >= 1) {
						UIColor opaque = new UIColor(0,0,0,1);
						UIColor opaque2 = new UIColor(0,0.5f,1,1);
						Globals.playInfo.RGBSprites.addSprite(Globals.screenWidth*0.1f,Globals.screenHeight*0.05f,Globals.screenWidth*0.8f,Globals.screenHeight*0.03f,opaque,0.0f);
						Globals.playInfo.RGBSprites.addSprite(Globals.screenWidth*0.11f,Globals.screenHeight*0.06f,Globals.screenWidth*0.78f*splashDisplayProgress,Globals.screenHeight*0.010f,opaque2,0.0f);
				
				}
			}
			return true;
		}

		public static void render() {
			SystemEvents.CheckEvents();
			// Director runs only on the first call, which shows the GameEngine2D scene once. Every
			// later frame is drawn directly through Globals.graphics.
			if (c == 0) {
            Director.Instance.Update();
            Director.Instance.Render();
			}
			
			FrameBuffer oldFb = Globals.graphics.GetFrameBuffer();
			
			// Screen 1 renders into the target chosen by sFlip. First it draws the other target,
			// which holds the previous frame, 8 units larger on every edge, in red and with
			// blending off. Then it adds a translucent black wash and the strips on top.
			if (screenNum == 1) {
			
			FrameBuffer myfb;
			if (sFlip == false) {
				myfb = fb;
			} else {
				myfb = fb2;
			}
			Globals.graphics.SetFrameBuffer(myfb);
			
			Globals.graphics.SetClearColor(new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
			Globals.graphics.SetViewport(0, 0, fX, fY);
			
			Globals.graphics.Clear();
			
			// The wash alpha starts at 0.01 and grows by 0.03*scale. After the strips settle, it
			// grows by up to 0.2 more over 2000 ms. For example, scale 0.5 before settling gives
			// 0.025.
			float baseV = 0.01f;
			
			baseV += 0.03f*scale;
				if (screenNum == 1 && doneTime != 0) {
					float scale1 = splashTimer.ElapsedMilliseconds-doneTime;
					scale1 /= 2000.0f;
					if (scale1 > 1.0f) {
						scale1 = 1.0f;
					}
					baseV += 0.2f*scale1;
				}
			UIColor secForeColor = new UIColor(0.0f, 0.0f, 0.0f, baseV); 
			UIColor red1 = new UIColor(0.99f, 0.0f, 0.0f, 1.0f); 
						
			Globals.graphics.Enable(EnableMode.Blend, false);
			
			
			
			int bs = 8;
			if (sFlip == false) {
			filterBackground2.addSpriteFlipY(-bs, -bs, (fX*2)+bs*2, (fY*2)+bs*2, red1, 0.0f);
			filterBackground2.drawSpriteList();
			} else {
			filterBackground.addSpriteFlipY(-bs, -bs, (fX*2)+bs*2, (fY*2)+bs*2, red1, 0.0f);
			filterBackground.drawSpriteList();				
			}
			
			Globals.graphics.Enable(EnableMode.Blend, true);
			
			Globals.playInfo.RGBSprites.addSprite(0,0,fX*2, fY*2, secForeColor, 0.0f);
			Globals.playInfo.RGBSprites.drawSpriteList();
			
			background.drawSpriteList();
			
			
			
			c1 += 0.0005f;
			
			
			Globals.graphics.SetFrameBuffer(oldFb);
			
			Globals.graphics.Enable(EnableMode.Blend, false);
			
			Globals.graphics.SetViewport(0, 0, Globals.actualScreenWidth, Globals.actualScreenHeight);
			
			
			
			Globals.graphics.Clear();
			
			// The finished target is shown full screen, tinted grey by fade. sFlip is then toggled
			// so the next frame reads what this frame drew.
			float temp = fade;
			
			UIColor fader = new UIColor(temp,temp,temp,1.0f);
			int leftX  = Globals.screenWidth/4;
			int topY  = Globals.screenHeight/4;
			
			leftX = 0;
			topY = 0;
			
			if (sFlip == false) {
			filterBackground.addSpriteFlipY(leftX,topY,Globals.screenWidth,Globals.screenHeight, fader, 0.0f);
			filterBackground.drawSpriteList(); // draw to bg
			sFlip = true;
			} else {
			filterBackground2.addSpriteFlipY(leftX,topY,Globals.screenWidth,Globals.screenHeight, fader, 0.0f);
			filterBackground2.drawSpriteList(); // draw to bg
			sFlip = false;
			}

			} else {
				// The other screens just clear and draw the background sprites, followed by the
				// progress-bar sprites.
				Globals.graphics.Enable(EnableMode.Blend, true);
				Globals.graphics.Clear();
				background.drawSpriteList();
				Globals.playInfo.RGBSprites.drawSpriteList();
			}
			
            Globals.graphics.SwapBuffers();
			
			if (c == 0) {
            Director.Instance.PostSwap();
			}
			// From here on, Director is skipped.
			c = 1;
		}
	}	
	
}
