// Stand-in for the console SDK's system services: the system closes the app (exit code 0) at the
// first CheckEvents after a "quit" input line; a fixed display density; and a text input dialog
// that, with no system keyboard here, finishes as cancelled as soon as it is opened.
using System;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	public enum CommonDialogState { None, Finished }
	public enum CommonDialogResult { Ok, Cancel }

	public static class SystemEvents
	{
		public static void CheckEvents()
		{
			if (Touch.QuitRequested)
			{
				Console.Out.Flush();
				System.Environment.Exit(0);
			}
		}
	}

	public static class SystemParameters
	{
		public static float DisplayDpiX => 220.0f;
		public static float DisplayDpiY => 220.0f;
	}

	public class TextInputDialog
	{
		public string Text { get; set; }
		public CommonDialogState State { get; private set; }
		public CommonDialogResult Result { get; private set; }

		public void Open()
		{
			Result = CommonDialogResult.Cancel;
			State = CommonDialogState.Finished;
		}

		public void Dispose()
		{
		}
	}
}
