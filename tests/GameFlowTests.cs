/*
 * The tests drive the game's scenes through EngineHost. PlaceScene is a callback that fills each
 * scene as it loads, Begin starts the first scene and adds the GameManager, and Frames and
 * FramesUntil run the game forward. Saved progress is seeded as the "LevelStars" JSON in
 * PlayerPrefs before each start. The builders make what each scene holds: Common adds the camera
 * and the loading screen, TitleScene the title buttons, and WorldSelectScene the world buttons and
 * their named children. Buttons are pressed by TapOn, which turns a world position into a screen
 * point through Camera.main, so every scene must hold a main camera.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MiteRa.CommonTools.Controllers;
using UnityEngine;
using Xunit;
using SceneLoading = MiteRa.CommonTools.SceneTools.LoadingManager;
using Object = UnityEngine.Object;

// Jobs 1-4 (boot, scene flow, title screen, world select) and the world and mission locks.
public class GameFlowTests : GameTest {
	// Every scene has its main camera; the Loading scene holds the library's LoadingManager.
	internal static void Common(string scene) {
		// Common runs for every scene that loads, so Camera.main exists in each one.
		MainCamera();
		if (scene == "Loading") {
			GameObject go = Place("LoadingManager", typeof(SceneLoading));
			// loadingBarMaterial is a non-public instance field, so it is set by reflection. This
			// happens before SetActive so that the material is there when the component wakes.
			typeof(SceneLoading).GetField("loadingBarMaterial", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(go.GetComponent<SceneLoading>(), new Material(Shader.Find("Unlit/Texture")));
			go.SetActive(true);
		}
	}

	// The first scene, placed by EngineHost.PlaceScene, and the GameManager object it holds.
	internal static GameManager Begin(string scene) {
		EngineHost.StartScene(scene);
		// The GameManager sits on a new object of its own, created after the scene has started, so
		// it is not one of the objects that PlaceScene puts in the scene.
		return new GameObject("GameManager").AddComponent<GameManager>();
	}

	/// <summary>
	/// The object gets an 80 by 80 collider. The optional set callback runs before SetActive, so
	/// the fields it fills are in place when the button wakes.
	/// </summary>
	internal static T Button<T>(string name, float x, float y, Action<T> set = null) where T : AbstractButton {
		GameObject go = Place(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(T));
		go.transform.position = new Vector3(x, y, 0f);
		go.GetComponent<BoxCollider2D>().size = new Vector2(80f, 80f);
		T button = go.GetComponent<T>();
		if (set != null) {
			set(button);
		}
		go.SetActive(true);
		return button;
	}

	internal static void TapOn(Component c) {
		// The tap lands at the screen point that Camera.main gives for the component's world
		// position.
		Tap(Camera.main.WorldToScreenPoint(c.transform.position));
	}

	private static void Anchored(GameObject go, float x, float y) {
		AutoAnchor anchor = go.AddComponent<AutoAnchor>();
		anchor.anchor = TextAnchor.MiddleCenter;
		// The offset is the negation of the arguments: World1, built with x -200, gets
		// offsetFromAnchor (200, 0), and World2 gets (-200, 0).
		anchor.offsetFromAnchor = new Vector2(-x, -y);
	}

	// What WorldSelect holds: one button per world (children as GameManager and SelectWorldButton find
	// them), the mission notes, the background, the options button and the back button.
	private static void WorldSelectScene() {
		// This is a bare object that is found only by its name; the world-select test checks its
		// activeSelf as the zoom sequence runs and as the back button reverses it.
		new GameObject("btn_options");
		GameObject notes = Place("Notes", typeof(SpriteRenderer));
		notes.transform.localScale = new Vector3(60f, 60f, 1f);
		Anchored(notes, 0f, 0f);
		notes.SetActive(true);
		GameObject background = Place("Background", typeof(SpriteRenderer));
		// The sprite is 2048 by 768 at one pixel per unit, so it is 2048 by 768 world units.
		background.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(2048, 768), new Rect(0f, 0f, 2048f, 768f), new Vector2(0.5f, 0.5f), 1f);
		Anchored(background, 0f, 0f);
		background.SetActive(true);
		SelectWorldButton[] worlds = new SelectWorldButton[2];
		for (int id = 1; id <= 2; id++) {
			GameObject go = Place("World" + id, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SelectWorldButton));
			go.GetComponent<BoxCollider2D>().size = new Vector2(30f, 30f);
			Anchored(go, id == 1 ? -200f : 200f, 0f);
			SelectWorldButton world = worlds[id - 1] = go.GetComponent<SelectWorldButton>();
			world.worldId = id;
			world.inAudioSource = go.AddComponent<AudioSource>();
			world.outAudioSource = go.AddComponent<AudioSource>();
			Child(go, "WorldName", typeof(TextMesh));
			Child(go, "WorldStars", typeof(TextMesh));
			Child(go, "WorldLockMessage", typeof(TextMesh));
			Child(go, "WorldLock");
			Mesh quad = new Mesh();
			quad.vertices = new Vector3[4];
			quad.uv = new Vector2[4];
			// The quad has four vertices and four UVs, all zero, which gives QuadTextureAnimator
			// arrays of that length to work on.
			Child(go, "WorldImage", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>().sharedMesh = quad;
			go.transform.Find("WorldImage").gameObject.AddComponent<QuadTextureAnimator>();
			go.SetActive(true);
		}
		// The Back button gets the list of world buttons only after the loop has filled the array.
		Button<UnselectButton>("Back", 400f, -300f, b => b.worldButtons = worlds.ToList());
	}

	private static SelectWorldButton World(int id) {
		// GameObject.Find returns only active objects, so a world is found only while it is
		// active.
		return GameObject.Find("World" + id).GetComponent<SelectWorldButton>();
	}

	private static string Text(SelectWorldButton world, string child) {
		return world.transform.Find(child).GetComponent<TextMesh>().text;
	}

	private static bool Shown(SelectWorldButton world, string child) {
		// activeSelf reads the child's own flag, so the answer does not depend on whether its
		// parent is active.
		return world.transform.Find(child).gameObject.activeSelf;
	}

	private static TextMesh Mission(int n) {
		// The trailing space in the prefix stops "Mission 1 " from matching a "Mission 10" note,
		// and Single throws if no note or more than one note matches.
		return GameObject.Find("Notes").GetComponentsInChildren<TextMesh>().Single(t => t.text.StartsWith("Mission " + n + " "));
	}

	internal static void AssertNoException() {
		// The check fails on any logged line that contains "Exception" anywhere, not only at its
		// start.
		Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void Job01_BootRestoresProgressAndPresplashGoesToSplashThroughTheLoadingScene() {
		// "Removed" names no level of world 1. Boot must still load M1T1's stars, so the first
		// unfinished mission of world 1 is M1T2.
		PlayerPrefs.SetString("LevelStars", "{\"M1T1\": [1, 0, 1], \"Removed\": [1, 1, 1]}");
		EngineHost.PlaceScene = scene => {
			Common(scene);
			if (scene == "Presplash") {
				Place("Presplash", typeof(SpriteRenderer), typeof(Presplash)).SetActive(true);
			}
		};
		GameManager game = Begin("Presplash");
		Assert.Equal("M1T2", game.GetWorldFirstUnfinishedLevel(1));
		Assert.False(Object.FindObjectOfType<Presplash>().renderer.enabled);
		// A level's objectives can be gone through more than once.
		Level level = new Level(Boomlagoon.JSON.JSONObject.Parse("{\"id\": \"L\", \"main_objective\": \"all_mines\"}"), null);
		Assert.Single(level);
		Assert.Single(level);

		// The presplash still holds its scene after 55 frames; only after that does the flow go
		// through Loading and on to Splash.
		Frames(55);
		Assert.Equal("Presplash", Application.loadedLevelName);
		FramesUntil("Loading");
		FramesUntil("Splash");
		// PreviousScene names the scene before Loading, not Loading itself.
		Assert.Equal("Presplash", GameManager.PreviousScene);
		AssertNoException();
	}

	[Fact]
	public void Job02_ScenesLoadThroughLoadingAndTheHudFollowsTheScene() {
		EngineHost.PlaceScene = Common;
		Begin("Splash");
		SceneLoading.SceneToLoad = "M1T1";
		// Setting the static SceneToLoad is enough: a single frame later the Loading scene is up.
		Frames(1);
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.Null(GameObject.Find("PauseButton"));

		FramesUntil("M1T1");
		Assert.Equal("Splash", GameManager.PreviousScene);
		GameObject pause = GameObject.Find("PauseButton");
		HealthJauge health = Object.FindObjectOfType<HealthJauge>();
		// The health gauge is attached under the camera, so it moves with the view.
		Assert.Same(Camera.main.transform, health.transform.parent);

		SceneLoading.SceneToLoad = "LevelEndFail";
		FramesUntil("LevelEndFail");
		Assert.Equal("M1T1", GameManager.PreviousScene);
		// The pause button is taken from the level scene before the change, and here it must be
		// inactive on LevelEndFail.
		Assert.False(pause.activeSelf);
		Assert.DoesNotContain(Object.FindObjectsOfType<GUIText>(), t => t.enabled && t.text == "10 / 10");
		AssertNoException();
	}

	// The title screen (Splash) with its buttons; returns the credits text, hidden until asked for.
	private static GameObject TitleScene() {
		GameObject logo = new GameObject("Logo");
		GameObject credits = Place("Credits", typeof(TextMesh), typeof(CreditsText));
		// TitleScene places four buttons spread along the middle of the screen and ResetStats
		// below them.
		Button<PlayButton>("Play", -300f, 0f, b => b.levelName = "WorldSelect");
		Button<LevelSelectionButton>("LevelSelection", -100f, 0f, b => { b.levelName = "WorldSelect"; b.firstPlayLevelName = "M1T1"; });
		// The credits object is placed but never activated, so it starts hidden; CreditsButton
		// toggles it and the logo together.
		Button<CreditsButton>("CreditsButton", 100f, 0f, b => b.toggledGameObjects = new[] { credits, logo }.ToList());
		Button<URLButton>("Link", 300f, 0f, b => b.URL = "http://example.com/");
		Button<ResetStatsButton>("ResetStats", 0f, -300f);
		return credits;
	}

	[Fact]
	public void Job03_TitleScreenShowsCreditsOpensItsLinkAndPlaysTheFirstUnfinishedMission() {
		PlayerPrefs.SetString("LevelStars", "{\"M1T1\": [1, 0, 0]}");
		GameObject credits = null;
		EngineHost.PlaceScene = scene => {
			Common(scene);
			if (scene == "Splash") {
				credits = TitleScene();
			}
		};
		Begin("Presplash");
		SceneLoading.SceneToLoad = "Splash";
		FramesUntil("Splash");

		TapOn(GameObject.Find("CreditsButton").transform);
		Assert.True(credits.activeSelf);
		Assert.StartsWith("Credits\n\nA game by the studio team\n\nMusic\n", credits.GetComponent<TextMesh>().text);
		// GameObject.Find skips inactive objects, so a null result means the logo is hidden while
		// the credits show.
		Assert.Null(GameObject.Find("Logo"));
		TapOn(GameObject.Find("CreditsButton").transform);
		Assert.False(credits.activeSelf);
		Assert.NotNull(GameObject.Find("Logo"));

		TapOn(GameObject.Find("Link").transform);
		// The link does not open a browser: the URL can only be seen as a line in EngineHost.Log.
		Assert.Contains("OpenURL http://example.com/", EngineHost.Log);

		TapOn(GameObject.Find("Play").transform);
		// M1T1 already has progress, so Play goes to M1T2, the first unfinished mission, and not
		// to its levelName.
		FramesUntil("M1T2");
		AssertNoException();
	}

	[Fact]
	public void TitleButtonsGoToTheirSceneOnceWorldOneIsCompleteUntilStatsAreReset() {
		// All three missions of world 1 have a saved entry, so Play goes to its levelName,
		// WorldSelect, and not to a mission.
		PlayerPrefs.SetString("LevelStars", "{\"M1T1\": [1, 0, 0], \"M1T2\": [1, 0, 0], \"M1T3\": [1, 0, 0]}");
		EngineHost.PlaceScene = scene => {
			Common(scene);
			if (scene == "Splash") {
				TitleScene();
			}
		};
		Begin("Presplash");
		SceneLoading.SceneToLoad = "Splash";
		FramesUntil("Splash");
		TapOn(GameObject.Find("Play").transform);
		FramesUntil("WorldSelect");

		SceneLoading.SceneToLoad = "Splash";
		FramesUntil("Splash");
		TapOn(GameObject.Find("ResetStats").transform);
		// ResetStats removes the key entirely instead of storing empty progress.
		Assert.False(PlayerPrefs.HasKey("LevelStars"));
		TapOn(GameObject.Find("LevelSelection").transform);
		// With no progress left, LevelSelection goes to its firstPlayLevelName, M1T1.
		FramesUntil("M1T1");
		AssertNoException();
	}

	[Fact]
	public void Job04_WorldSelectZoomsIntoAWorldListsItsMissionsGoesBackAndStartsAMission() {
		StartWorldSelect("");
		SelectWorldButton world1 = World(1), world2 = World(2);
		GameObject options = GameObject.Find("btn_options"), back = GameObject.Find("Back");
		Assert.Equal("The Shallows", Text(world1, "WorldName"));
		Assert.Equal("0 / 3", Text(world1, "WorldStars"));
		Assert.False(Shown(world1, "WorldLock"));
		Assert.False(back.renderer.enabled);

		TapOn(world1);
		// The options button is hidden as soon as a world is tapped, before the zoom sequence has
		// run.
		Assert.False(options.activeSelf);
		Frames(65);
		// The sequence has run to its end, with the world's missions listed under Notes.
		Assert.True(world1.isSelected);
		Assert.Equal(Vector3.zero, world2.transform.localScale);
		Assert.Equal(new Vector3(5f, 5f, 1f), world1.transform.localScale);
		Assert.Equal(new[] { "Mission 1 (0 / 3)", "Mission 2 (0 / 3)", "Mission 3 (0 / 3)" },
			GameObject.Find("Notes").GetComponentsInChildren<TextMesh>().Select(t => t.text).ToArray());
		Assert.True(back.renderer.enabled);

		TapOn(back.transform);
		// isSelected clears on the tap itself, while the scales only come back after the frames
		// that follow.
		Assert.False(world1.isSelected);
		Frames(65);
		Assert.True(options.activeSelf);
		Assert.Equal(Vector3.one, world1.transform.localScale);
		Assert.Equal(Vector3.one, world2.transform.localScale);
		Assert.False(back.renderer.enabled);

		TapOn(world1);
		Frames(65);
		TapOn(Mission(1));
		FramesUntil("M1T1");
		AssertNoException();
	}

	// A new start of the game on WorldSelect with the given saved stars.
	private static void StartWorldSelect(string stars, bool debugBuild = false) {
		// The host is reset on each call, so one test can start WorldSelect several times with
		// different saved stars and build settings.
		EngineHost.Reset();
		// isDebugBuild is static and set on every call, so a debug start does not carry over into
		// the next start.
		Debug.isDebugBuild = debugBuild;
		PlayerPrefs.SetString("LevelStars", stars);
		EngineHost.PlaceScene = scene => {
			Common(scene);
			if (scene == "WorldSelect") {
				WorldSelectScene();
			}
		};
		Begin("WorldSelect");
		// One frame lets the world buttons read the saved progress before the tests assert on
		// them.
		Frames(1);
	}

	[Fact]
	public void WorldsUnlockByThePreviousWorldsLastMissionAndStarsUnlessComingSoonOrADebugBuild() {
		// These three starts go step by step: no progress, world 1's last mission done without
		// enough stars, then enough stars.
		StartWorldSelect("{}");
		SelectWorldButton world2 = World(2);
		Assert.True(world2.isLocked);
		Assert.False(world2.canBeClicked);
		Assert.Equal("Unlock this world in\nthe store", Text(world2, "WorldLockMessage"));
		Assert.False(Shown(world2, "WorldImage"));
		Assert.False(Shown(world2, "WorldStars"));
		Assert.True(Shown(world2, "WorldLock"));
		TapOn(world2);
		Frames(65);
		Assert.False(world2.isSelected);

		StartWorldSelect("{\"M1T3\": [1, 0, 0]}");
		world2 = World(2);
		Assert.False(world2.isLocked);
		Assert.False(world2.canBeClicked);
		Assert.Equal("Win 2 more stars in the previous\nworld to unlock", Text(world2, "WorldLockMessage"));
		Assert.True(Shown(world2, "WorldImage"));
		Assert.True(Shown(world2, "WorldLockMessage"));

		StartWorldSelect("{\"M1T1\": [1, 1, 0], \"M1T3\": [1, 0, 0]}");
		world2 = World(2);
		Assert.True(world2.canBeClicked);
		Assert.False(Shown(world2, "WorldLock"));
		Assert.False(Shown(world2, "WorldLockMessage"));
		Assert.Equal("1 / 3", Text(World(1), "WorldStars"));

		// A world flagged locked in levels.json is coming soon, even when the stars are there,
		// except in a debug build.
		string resources = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		// The whole resources tree is copied, so the edit to levels.json leaves the shared folder
		// alone. The +1 drops the separator after the root: a root "/r" and a file
		// "/r/levels.json" give "levels.json".
		foreach (string file in Directory.GetFiles(EngineHost.ResourcesPath, "*", SearchOption.AllDirectories)) {
			string copy = Path.Combine(resources, file.Substring(EngineHost.ResourcesPath.Length + 1));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string levels = Path.Combine(resources, "levels.json");
		// Replace changes every occurrence, so each entry with "requiresStars": 3 gets the locked
		// flag.
		File.WriteAllText(levels, File.ReadAllText(levels).Replace("\"requiresStars\": 3", "\"requiresStars\": 3, \"locked\": true"));
		EngineHost.ResourcesPath = resources;
		StartWorldSelect("{\"M1T1\": [1, 1, 0], \"M1T3\": [1, 0, 0]}");
		Assert.True(World(2).isLocked);
		Assert.False(World(2).canBeClicked);
		Assert.Equal("Coming soon", Text(World(2), "WorldLockMessage"));
		StartWorldSelect("{\"M1T1\": [1, 1, 0], \"M1T3\": [1, 0, 0]}", true);
		Assert.False(World(2).isLocked);
		Assert.True(World(2).canBeClicked);
		Assert.False(Shown(World(2), "WorldLock"));
		Directory.Delete(resources, true);
		AssertNoException();
	}

	[Fact]
	public void MissionsAfterOneWithoutStarsAreGreyAndNotClickableUnlessADebugBuild() {
		StartWorldSelect("{\"M1T1\": [1, 0, 1]}");
		GameManager game = Object.FindObjectOfType<GameManager>();
		// SetupLevelSelectors is called directly, so world 1's missions are listed without the
		// zoom sequence.
		game.SetupLevelSelectors(1);
		Assert.Equal(Color.black, Mission(1).color);
		Assert.Equal("Mission 2 (0 / 3)", Mission(2).text);
		Assert.Equal(Color.black, Mission(2).color);
		Assert.True(Mission(2).GetComponent<LoadMissionButton>().enabled);
		// Mission 2 has no stars, so mission 3, which follows it, is grey and its
		// LoadMissionButton is disabled; mission 2 follows M1T1, which has stars, so it stays
		// black and clickable.
		Assert.Equal(Color.gray, Mission(3).color);
		Assert.False(Mission(3).GetComponent<LoadMissionButton>().enabled);
		Assert.Equal("Mission 1 (2 / 3)", Mission(1).text);
		TapOn(Mission(3));
		Frames(5);
		// A tap on a disabled mission loads nothing, so the scene is still WorldSelect after five
		// frames.
		Assert.Equal("WorldSelect", Application.loadedLevelName);

		Debug.isDebugBuild = true;
		game.SetupLevelSelectors(1);
		Frames(1);
		// Calling SetupLevelSelectors a second time replaces the notes instead of adding to them,
		// so there are still three.
		Assert.Equal(3, GameObject.Find("Notes").GetComponentsInChildren<TextMesh>().Length);
		Assert.Equal(Color.gray, Mission(3).color);
		// In a debug build mission 3 stays grey but can still be tapped, and it loads M1T3.
		Assert.True(Mission(3).GetComponent<LoadMissionButton>().enabled);
		TapOn(Mission(3));
		FramesUntil("M1T3");
		AssertNoException();
	}
}
