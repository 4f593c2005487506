/*
 * Loads the first level with a running GameManager and checks the HUD built from src/Resources
 * prefabs. Every scene gets only a camera, so everything asserted comes from the game's own code.
 * It checks the ammo text, health gauge material, mine indicators and pause button inset, and that
 * nothing was logged as an exception or error.
 */
using UnityEngine;
using Xunit;

// The data, placeholder art and prefabs of src/Resources, used through the game's own code.
public class ResourcesTests : GameTest {
	private static GameManager Boot() {
		MainCamera();
		// Activating the placed object starts the GameManager it carries.
		GameObject go = Place("GameManager", typeof(GameManager));
		go.SetActive(true);
		return go.GetComponent<GameManager>();
	}

	private static void AssertNothingThrown() {
		// Fails on any engine log line starting with Exception or Error.
		Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
	}

	[Fact]
	public void ALevelSceneGetsTheHudBuiltFromThePrefabs() {
		EngineHost.PlaceScene = scene => MainCamera();
		GameManager game = Boot();
		Application.LoadLevel("M1T1");
		Frames(2);

		Assert.Equal("M1T1", Application.loadedLevelName);
		Assert.Equal(EndLevelCases.Live, game.LevelMainObjectiveStatus);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GUIText>(), t => t.enabled && t.text == "10 / 10");
		HealthJauge health = UnityEngine.Object.FindObjectOfType<HealthJauge>();
		// A fresh level starts at full health, so the fill is 1.
		Assert.Equal(1f, health.renderer.material.GetFloat("_Fill"));
		Assert.NotNull(health.renderer.material.GetTexture("_SecondaryTex"));
		MineJauge mines = UnityEngine.Object.FindObjectOfType<MineJauge>();
		// Ten indicators match the "10 / 10" text asserted above.
		Assert.Equal(10, mines.GetComponentsInChildren<MineIndicator>().Length);
		GUITexture pause = GameObject.Find("PauseButton").GetComponent<GUITexture>();
		Assert.Equal(new Rect(0f, 0f, 84f, 84f), pause.pixelInset);
		AssertNothingThrown();
	}
}
