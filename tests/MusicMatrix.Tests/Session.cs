using System;
using System.IO;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace MusicMatrix.Tests
{
	/// <summary>
	/// The program's state in this process, built as PlaybackInfo.Main and the splash's loader build
	/// it (without the splash, the frame loop and the audio thread), for tests of single rules.
	/// </summary>
	public static class Session
	{
		public static readonly PlaybackInfo Play;
		private static readonly StringWriter printed = new StringWriter();

		static Session()
		{
			string repo = App.Repo;
			PlaybackInfo.init();
			Director.Initialize(500, 4, Globals.graphics);
			JPGraphics.initFont();
			for (int i = 0; i < Globals.textArray.Length; i++)
			{
				Globals.textArray[i] = JPGraphics.addText("", -10, -10, false, 1.0f, 0, 0);
			}
			Play = new PlaybackInfo();
			Play.matrixScene = new Sce.PlayStation.HighLevel.GameEngine2D.Scene();
			Play.paletteScene = new Sce.PlayStation.HighLevel.GameEngine2D.Scene();
			Play.UIScene = new Sce.PlayStation.HighLevel.UI.Scene();
			Play.dataToSave = new DataToSave();
			Globals.playInfo = Play;
			Play.stopwatch = new System.Diagnostics.Stopwatch();
			Play.tempoStopwatch = new System.Diagnostics.Stopwatch();
			Play.stopwatch.Start();
			Play.player = new matrixPlayer(16, 12, Play);
			Reset();
			FileAccess.LOAD_THREAD();
			iconBank.patchTextures();
			Play.player.patchTextures(Play);
			MatrixDisplay.init();
			PaletteDisplay.init();
			Console.SetOut(printed);
		}

		/// <summary>A fresh sketch, numbered and stopped as Main numbers it, and nothing sounding.</summary>
		public static void Reset()
		{
			LivePlay lp = new LivePlay();
			LoadSave.initMatrixList(lp, 16, 12);
			lp.BPM = 130;
			LoadSave.reset(lp);
			Play.dataToSave.livePlay = lp;
			for (int count = 0; count < lp.livePlayCellList.Count; count++)
			{
				MatrixInfo mi = lp.livePlayCellList[count];
				mi.stopFlag = true;
				mi.ID = "ID_" + count;
				mi.number = (uint)count;
			}
			Play.instrumentInfoList.Clear();
			Play.soloSwitch = false;
			Globals.activeCount = 0;
			Globals.playingCount = 0;
			printed.GetStringBuilder().Clear();
		}

		/// <summary>What the stand-in printed (sound lines, dialogs) since the last call or Reset.</summary>
		public static string Printed()
		{
			string text = printed.ToString();
			printed.GetStringBuilder().Clear();
			return text;
		}
	}
}
