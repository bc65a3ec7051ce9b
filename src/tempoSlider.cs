/*
 * Builds a tempo control from high-level UI widgets. The constructor adds a transparent panel that
 * holds a vertical Slider with range 50..200, set from the saved BPM, and fades both in over 500
 * ms. While the value changes, updateSlider empties the shared touch list and passes the value to
 * audioUpdateClass.setTempo. panel and slider are static, so a new instance replaces the previous
 * references, and close removes only the panel made last.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.UI;

namespace MusicMatrix
{
	public class tempoSlider
	{
		public static Panel panel;
		public static Slider slider;
		
		/// <summary>
		/// Setting panel to null makes a second close call do nothing.
		/// </summary>
		public void close(ref Scene UIScene) {
			if (panel != null) {				
				UIScene.RootWidget.RemoveChild(panel);
				panel = null;
			}
		}
		
	public tempoSlider(ref Scene UIScene, String processTitle, String processID, UIColor colr, int xOffset, int yOffset, int width, int height,int backX, int backY, int backWidth, int backHeight)
	{
		MatrixInfo q = Globals.playInfo.dataToSave.livePlay.livePlayCellList[Globals.playInfo.editMatrixIndex];
		
		panel = new Panel();
		panel.SetPosition(backX, backY);
		panel.Width = width*2 + xOffset;
		panel.Height = height + yOffset;
		// Alpha 0 makes the panel itself invisible. Only the slider shows.
		panel.BackgroundColor = new UIColor(0.6f,0.0f,0.0f,0.0f);
		
		UIScene.RootWidget.AddChildLast(panel);

		slider = new Slider();
		slider.SetPosition(xOffset,yOffset);
		slider.Orientation = SliderOrientation.Vertical;
		slider.Width = width;
		slider.Height = height;
		slider.FillValue = true;
		slider.MinValue = 50;
		slider.MaxValue = 200;
		slider.Value = Globals.playInfo.dataToSave.livePlay.BPM;
		slider.ValueChanging += new EventHandler<SliderValueChangeEventArgs>(updateSlider);

		panel.AddChildLast(slider);
		
		int animationTime = 500;
		
		
		
		FadeInEffect effect2 = new FadeInEffect(panel, animationTime, FadeInEffectInterpolator.Linear);
		effect2.Start();
		
		effect2 = new FadeInEffect(slider, animationTime, FadeInEffectInterpolator.Linear);
		effect2.Start();
	}
		
		/// <summary>
		/// Clearing the touch list keeps other touch handlers from reacting to the drag. The cast
		/// to int truncates, so 120.7 sets a tempo of 120.
		/// </summary>
		public static void updateSlider(object sender, SliderValueChangeEventArgs e)
		{	
			Globals.playInfo.touchDataList.Clear();
			Slider arg1 = (sender as Slider);
			audioUpdateClass.setTempo((int)arg1.Value);
		}
	}
}
