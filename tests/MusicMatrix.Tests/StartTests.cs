/*
 * Runs the program for two seconds, then checks the shown screen lists STOP and OPTIONS buttons
 * and the demo sketch exists.
 */
using System.IO;
using Xunit;

namespace MusicMatrix.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartsThroughTheSplashToThePaletteWithTheShippedSketchCopied()
		{
			string output = App.Run("wait 2000", "show");

			Assert.Contains("  Button \"STOP\"", output);
			Assert.Contains("  Button \"OPTIONS\"", output);
			Assert.True(File.Exists("/Documents/UserData/00001_Demo.xml"));
		}
	}
}
