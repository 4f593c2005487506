/*
 * Runs Player.Main on one level with scripted console input and captures what it prints. It then
 * checks each printed screen in turn: the level HUD, the pause view after a tap, the view after
 * unpausing, two loaded scenes, and the prefs file written on quit.
 */
using System;
using System.IO;
using Xunit;

// The start: the player loads the scene of its command line, takes typed lines and prints the screen.
public class PlayerTests : GameTest {
	[Fact]
	public void PlayerLoadsALevelPausesOnATapLoadsScenesAndSavesPrefsOnQuit() {
		string prefs = Path.GetTempFileName();
		// Deleting the fresh temp file leaves an unused path, so the final existence check shows
		// the player wrote prefs itself.
		File.Delete(prefs);
		StringWriter output = new StringWriter();
		// The real console streams are kept and restored in finally, even if Main throws.
		TextReader input = Console.In;
		TextWriter screen = Console.Out;
		Console.SetIn(new StringReader("tap 972 716\n\ntap 972 716\nload WorldSelect\nload LevelEndFail\nquit\n"));
		Console.SetOut(output);
		try {
			Player.Main(new[] { "M1T1", prefs });
		} finally {
			Console.SetIn(input);
			Console.SetOut(screen);
		}
		// Splitting on the scene header leaves any text before the first screen in shown[0], so
		// the first screen is shown[1].
		string[] shown = output.ToString().Split(new[] { "== scene " }, StringSplitOptions.None);

		Assert.StartsWith("M1T1", shown[1]);
		Assert.Contains("GUIText \"10 / 10\"", shown[1]);
		Assert.Contains("GUIText \"World 1 - Mission 1\"", shown[2]);
		Assert.Contains("commands:", shown[2]);
		Assert.DoesNotContain("World 1 - Mission 1", shown[3]);
		Assert.StartsWith("WorldSelect", shown[4]);
		Assert.StartsWith("LevelEndFail", shown[5]);
		Assert.True(File.Exists(prefs));
		File.Delete(prefs);
	}
}
