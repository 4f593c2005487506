/*
 * Exercises the library LoadingManager as the Loading scene between levels. PlaceScene is the
 * engine hook that builds a scene when it is loaded. For Loading it adds a manager that is given
 * the shared bar material and a minimum display time. The tests cover a reload routed through
 * Loading, a scene chosen by SceneLoader, the minimum time, and the fallback to the next build
 * index. A last test clicks the library LoadLevelButton, first additively and then replacing the
 * scene.
 */
using System.Reflection;
using MiteRa.CommonTools.SceneTools;
using SceneLoading = MiteRa.CommonTools.SceneTools.LoadingManager;
using UnityEngine;
using Xunit;

// The Loading scene with the library's LoadingManager, serving the game's callers and SceneLoader's.
public class SceneToolsTests : GameTest {
	/// <summary>
	/// The tests create this anew, so assertions read the material that manager was given.
	/// </summary>
	private static Material bar;

	private static void PlaceScene(string scene, float minDisplayTime) {
		MainCamera();
		// Other scenes get only a camera.
		if (scene == "Loading") {
			GameObject go = Place("LoadingManager", typeof(SceneLoading));
			SceneLoading manager = go.GetComponent<SceneLoading>();
			Serialized(manager, "loadingBarMaterial", bar);
			Serialized(manager, "minDisplayTime", minDisplayTime);
			go.SetActive(true);
		}
	}

	[Fact]
	public void Job28_LoadingSceneLoadsALevelReloadedByGameManagerAndASceneSetBySceneLoader() {
		bar = new Material(Shader.Find("Unlit/Texture"));
		GameManager game = Boot("M1T1");
		// The hook is set after booting, so the first level is built without it.
		EngineHost.PlaceScene = scene => PlaceScene(scene, 0f);
		Frames(2);

		game.ReloadLevel();
		Frames(1);
		// One frame after ReloadLevel the Loading scene is already active, so the reload passes
		// through it.
		Assert.Equal("Loading", Application.loadedLevelName);
		FramesUntil("M1T1");
		Assert.Equal("M1T1", Application.loadedLevelName);
		Assert.Equal(0f, bar.GetFloat("_Phase"));

		GameObject go = Place("Loader", typeof(SceneLoader));
		Serialized(go.GetComponent<SceneLoader>(), "sceneToLoad", "WorldSelect");
		go.SetActive(true);
		go.GetComponent<SceneLoader>().LoadScene();
		FramesUntil("WorldSelect");
		Assert.Equal("WorldSelect", Application.loadedLevelName);
		// PreviousScene still holds the level that was active when SceneLoader started the load.
		Assert.Equal("M1T1", GameManager.PreviousScene);
		Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void LoadingSceneStaysForItsMinimumTimeAndFallsBackToTheNextScene() {
		bar = new Material(Shader.Find("Unlit/Texture"));
		EngineHost.PlaceScene = scene => PlaceScene(scene, 1f);
		SceneLoading.SceneToLoad = "WorldSelect";
		// With a one-second minimum, the range assumes the host steps about sixty frames per
		// second.
		Assert.InRange(FramesUntil("WorldSelect"), 60, 70);

		// Clearing the private static target makes Loading fall back to the scene after it in the
		// build list.
		typeof(SceneLoading).GetField("sceneToLoad", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Application.LoadLevel("Loading");
		FramesUntil("Loading");
		Frames(70);
		Assert.Equal(EngineHost.Scenes.IndexOf("Loading") + 1, Application.loadedLevel);
	}

	[Fact]
	public void LibraryLoadLevelButtonLoadsItsLevelOnClickAdditivelyOrNot() {
		MainCamera();
		string placed = null;
		EngineHost.PlaceScene = scene => placed = scene;
		GameObject go = Place("Options", typeof(BoxCollider2D), typeof(MiteRa.CommonTools.Controllers.Buttons.LoadLevelButton));
		// Scaling up the collider puts the tap point inside it.
		go.transform.localScale = new Vector3(100f, 100f, 1f);
		MiteRa.CommonTools.Controllers.Buttons.LoadLevelButton button = go.GetComponent<MiteRa.CommonTools.Controllers.Buttons.LoadLevelButton>();
		button.levelName = "Options";
		button.additive = true;
		go.SetActive(true);
		Frames(1);

		Tap(new Vector2(512f, 384f));
		Assert.Equal("Options", placed);
		// An additive load only places the scene, so the button's object survives.
		Assert.True(go != null);
		button.additive = false;
		button.levelName = "WorldSelect";
		Tap(new Vector2(512f, 384f));
		Assert.Equal("WorldSelect", Application.loadedLevelName);
	}
}
