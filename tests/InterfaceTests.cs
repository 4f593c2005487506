/*
 * Exercises the pause screen, the Options scene, music and sound muting, dialogs and the tutorial
 * overlay, the debug HUD and small scene behaviours by building scenes in code and stepping the
 * engine frame by frame. Scenes installs a PlaceScene callback that fills each scene by its name,
 * and BootLevel uses it to start a level and add a GameManager. Helpers such as ScreenPoint and
 * Centre turn objects into screen points for Tap, and PlaceOptions, Lever, PlaceMusic and
 * PlaceDialog fill in component fields before activating the objects, so the components see their
 * settings when they start. Much of what is asserted is static state (GameManager's pause flags,
 * SoundManager's mute options, PlayerPrefs, L10n.Language, Debug.isDebugBuild), so each test sets
 * what it relies on, and the order of taps and frames is part of what is tested.
 */
using System;
using System.Linq;
using System.Reflection;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Controllers.Activators;
using MiteRa.CommonTools.Dialogs;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Pools;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using SceneLoading = MiteRa.CommonTools.SceneTools.LoadingManager;

// The pause screen, the options, music and sounds, dialogs and tutorial, the debug HUD and the small
// behaviours placed in scenes (jobs 14 to 19).
public class InterfaceTests : GameTest {
	// What the scenes hold: a level's map frame, the Loading scene's manager, the Options scene.
	private static void Scenes() {
		// Branch order matters: any name starting with "M" counts as a level and gets a camera
		// plus a 20 x 10 "Lower ground" object; Loading gets its manager; Options gets the full
		// options scene; CaptureScene gets nothing at all; every other name gets only a camera.
		EngineHost.PlaceScene = scene => {
			if (scene.StartsWith("M")) {
				MainCamera();
				new GameObject("Lower ground").transform.localScale = new Vector3(20f, 10f, 1f);
			} else if (scene == "Loading") {
				MainCamera();
				// Fields are filled in first and the object is activated only afterwards, so the
				// manager already has its material when it starts.
				GameObject go = Place("LoadingManager", typeof(SceneLoading));
				Serialized(go.GetComponent<SceneLoading>(), "loadingBarMaterial", new Material(Shader.Find("Unlit/Texture")));
				go.SetActive(true);
			} else if (scene == "Options") {
				PlaceOptions();
			} else if (scene != "CaptureScene") {
				MainCamera();
			}
		};
	}

	// A sound clip of the scene (the stand-in makes clips only from files).
	private static AudioClip Clip(string name, float length) {
		// Reflection reaches the non-public instance constructor that takes a name and a length in
		// seconds; if no constructor matches those argument types, CreateInstance throws instead
		// of returning null.
		return (AudioClip) Activator.CreateInstance(typeof(AudioClip), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { name, length }, null);
	}

	private static Vector2 ScreenPoint(GameObject go) {
		// WorldToScreenPoint returns pixels plus a depth in z, and the conversion to Vector2 drops
		// the depth; this needs a camera tagged as main.
		return Camera.main.WorldToScreenPoint(go.transform.position);
	}

	private static Vector2 Centre(Component guiElement) {
		// The centre, in pixels, of the element's GUITexture screen rectangle, which is where Tap
		// must land to hit it.
		return guiElement.GetComponent<GUITexture>().GetScreenRect().center;
	}

	private static void AssertNear(Vector3 expected, Vector3 actual) {
		// The tolerance is 0.001 world units, and the failure message shows both vectors.
		Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected + " expected, not " + actual);
	}

	private static void AssertNoException() {
		// Any log line containing "Exception" fails the test, which catches errors that were only
		// logged during the frames that ran.
		Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception"));
	}

	// The first scene is a level: its objects and the GameManager object.
	private static GameManager BootLevel(string level = "M1T1") {
		// The callback has to be installed before the scene starts, or the level would load empty.
		Scenes();
		EngineHost.StartScene(level);
		GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
		// Two frames let the new manager start up; PauseButton looks for the "PauseButton" object
		// right after this.
		Frames(2);
		return game;
	}

	private static Vector2 PauseButton() {
		// Find returns null when the object is missing, so this throws rather than returning a
		// point.
		return Centre(GameObject.Find("PauseButton").GetComponent<GUITexture>());
	}

	private static LoadLevelButton PauseScreenButton(string levelName) {
		// Single throws when no button, or more than one, has that level name.
		return Object.FindObjectsOfType<LoadLevelButton>().Single(b => b.levelName == levelName);
	}

	// A collider button of 100 x 100 at a world point.
	private static GameObject PlaceButton(string name, Vector3 position, params Type[] components) {
		// The collider comes first, then the requested components; a BoxCollider2D has size 1 x 1
		// by default, so the 100 x 100 scale makes a 100 x 100 hit area.
		GameObject go = Place(name, new Type[] { typeof(BoxCollider2D) }.Concat(components).ToArray());
		go.transform.position = position;
		go.transform.localScale = new Vector3(100f, 100f, 1f);
		return go;
	}

	#region Job 14: pause
	[Fact]
	public void Job14_PauseButtonFreezesTheLevelUnderThePauseScreenAndResumeRestoresTheSoundOptions() {
		BootLevel();
		// The mine's AudioSource acts as an ordinary effects source for the muting checks.
		GameObject mine = Place("Mine", typeof(AudioSource), typeof(Mine));
		mine.SetActive(true);
		AudioSource fx = mine.audio;

		Tap(PauseButton());
		// The time is read before the frames run, so an unchanged value later shows that the time
		// scale stayed at 0.
		float time = Time.time;
		Frames(1);
		// Repainting the pause screen makes no new object.
		int made = new Object().GetInstanceID();
		Frames(10);
		Assert.Equal(made + 1, new Object().GetInstanceID());
		Assert.Equal(time, Time.time);
		Assert.True(GameManager.PauseScreenDisplayed);
		Assert.True(fx.mute);
		// Options is loaded additively, so the level stays loaded beneath it.
		Assert.True(PauseScreenButton("Options").additive);
		Assert.NotNull(PauseScreenButton("WorldSelect"));
		Tap(PauseButton());
		Assert.False(GameManager.Paused);
		Assert.False(GameManager.PauseScreenDisplayed);
		Assert.False(fx.mute);
		Frames(1);
		Assert.True(Time.time > time);

		// The sounds option off: resuming keeps the effects muted.
		PlayerPrefs.SetInt("SoundFxEnabled", 0);
		// The first tap pauses and the second resumes.
		Tap(PauseButton());
		Tap(PauseButton());
		Assert.True(fx.mute);

		// Retry reloads the mission through the Loading scene, and the game runs again.
		Tap(PauseButton());
		// One frame lets the pause screen build its buttons before the Retry button is looked up.
		Frames(1);
		Tap(Centre(Object.FindObjectOfType<RestartLevelButton>()));
		// The Loading scene is loaded at once; the mission is loaded only after it.
		Assert.Equal("Loading", Application.loadedLevelName);
		FramesUntil("M1T1");
		Assert.Equal("M1T1", Application.loadedLevelName);
		Assert.False(GameManager.Paused || GameManager.PauseScreenDisplayed);
		// The reload has to restore normal speed even though the game was paused when Retry was
		// tapped.
		Assert.Equal(1f, Time.timeScale);
		AssertNoException();
	}
	#endregion

	#region Job 15: options
	// The Options scene: its camera, the three levers, the indicators, the back button and the manager,
	// under one root.
	private static void PlaceOptions() {
		// Everything is placed under one root, so Back removes the whole scene when it destroys
		// "Options".
		GameObject root = new GameObject("Options");
		MainCamera().transform.parent = root.transform;
		Lever(typeof(SoundsLeverButton), root, new Vector3(-200f, 0f, 0f));
		Lever(typeof(MusicLeverButton), root, Vector3.zero);
		GameObject language = PlaceButton("LanguageLever", new Vector3(200f, 0f, 0f), typeof(AudioSource), typeof(LanguageButton));
		language.transform.parent = root.transform;
		language.SetActive(true);
		// The kind comes from the prefix: "sounds" gives SoundsIndicator, "music" gives
		// MusicIndicator, and both "lang" names give LanguageIndicator; the "options-" prefix is
		// what Shown looks up.
		foreach (string name in new string[] { "sounds-on", "sounds-off", "music-on", "music-off", "lang-default", "lang-fr" }) {
			Type type = name.StartsWith("sounds") ? typeof(SoundsIndicator) : name.StartsWith("music") ? typeof(MusicIndicator) : typeof(LanguageIndicator);
			GameObject indicator = Place("options-" + name, type);
			indicator.transform.parent = root.transform;
			indicator.SetActive(true);
		}
		GameObject back = PlaceButton("Back", new Vector3(0f, -200f, 0f), typeof(LoadPreviousLevelButton));
		// "Splash" is where Back goes when there is no earlier scene, as the booted-directly test
		// below shows.
		back.GetComponent<LoadPreviousLevelButton>().levelName = "Splash";
		back.transform.parent = root.transform;
		back.SetActive(true);
		GameObject go = Place("OptionsManager", typeof(OptionsManager));
		go.transform.parent = root.transform;
		OptionsManager manager = go.GetComponent<OptionsManager>();
		// The manager is wired to the camera and the four buttons before it is activated.
		manager.optionsCamera = root.GetComponentInChildren<Camera>();
		manager.soundsButton = root.GetComponentInChildren<SoundsLeverButton>();
		manager.musicButton = root.GetComponentInChildren<MusicLeverButton>();
		manager.languageButton = language.GetComponent<LanguageButton>();
		manager.backButton = back.GetComponent<LoadPreviousLevelButton>();
		go.SetActive(true);
	}

	// A lever and the parts it moves.
	private static void Lever(Type type, GameObject root, Vector3 position) {
		// Each lever gets a collider, an AudioSource and its lever type, with children named axe,
		// branches-up, branches-down and grip.
		GameObject lever = PlaceButton(type.Name, position, typeof(AudioSource), type);
		lever.transform.parent = root.transform;
		new GameObject("axe").AddComponent<SpriteRenderer>().transform.parent = lever.transform;
		foreach (string branches in new string[] { "branches-up", "branches-down" }) {
			GameObject go = new GameObject(branches);
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			go.transform.parent = lever.transform;
		}
		new GameObject("grip").transform.parent = lever.transform;
		LeverButton button = lever.GetComponent<LeverButton>();
		// Both directions share one 0.5 s clip; at 60 frames a second that is 30 frames, which the
		// 40-frame waits in the options test outlast.
		button.upwardSound = button.downwardSound = Clip("lever", 0.5f);
		lever.SetActive(true);
	}

	private static bool Shown(string indicator) {
		// Only full opacity counts as shown, so a half-finished fade reads as hidden; that is why
		// the test waits before checking the indicators.
		return GameObject.Find(indicator).GetComponent<SpriteRenderer>().color.a == 1f;
	}

	[Fact]
	public void Job15_OptionsFromThePauseScreenSetSoundsMusicAndLanguageAndGoBackToIt() {
		BootLevel();
		// The camera is kept because the Options scene deactivates it and Back must turn it on
		// again.
		Camera levelCamera = Camera.main;
		GameObject mine = Place("Mine", typeof(AudioSource), typeof(Mine));
		mine.SetActive(true);
		AudioSource music = PlaceMusic(MusicProducer.MusicSelection.Random, null, Clip("calm", 60f)).audio;
		Tap(PauseButton());
		Frames(1);
		// Tapping Options starts an additive load, which the next frame completes.
		Tap(Centre(PauseScreenButton("Options")));
		Frames(1);

		Assert.False(GameManager.PauseScreenDisplayed);
		Assert.False(levelCamera.gameObject.activeSelf);
		Assert.True(Shown("options-sounds-on") && Shown("options-music-on") && Shown("options-lang-default"));
		Assert.False(Shown("options-sounds-off") || Shown("options-music-off") || Shown("options-lang-fr"));
		SoundsLeverButton sounds = Object.FindObjectOfType<SoundsLeverButton>();
		// Paused, only the options' own sounds are heard.
		Assert.True(mine.audio.mute);
		Assert.False(sounds.audio.mute);

		// The sounds option is stored once the lever's sound has played.
		Tap(ScreenPoint(sounds.gameObject));
		// Right after the tap the preference still reads 1; it reads 0 only after the 0.5 s lever
		// sound, which 40 frames cover.
		Assert.Equal(1, PlayerPrefs.GetInt("SoundFxEnabled", 1));
		Frames(40);
		Assert.Equal(0, PlayerPrefs.GetInt("SoundFxEnabled", 1));
		Assert.True(sounds.IsUp);
		// With the sounds option off, the lever's own source is muted as well.
		Assert.True(sounds.audio.mute);
		Tap(ScreenPoint(Object.FindObjectOfType<MusicLeverButton>().gameObject));
		// The music option is stored at once, unlike the sounds option.
		Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled", 1));
		Assert.True(music.mute);
		Tap(ScreenPoint(Object.FindObjectOfType<LanguageButton>().gameObject));
		// The language lever switches from the default language to "fr".
		Assert.Equal("fr", L10n.Language);
		Frames(40);
		Assert.True(Shown("options-sounds-off") && Shown("options-music-off") && Shown("options-lang-fr"));
		Assert.False(Shown("options-sounds-on") || Shown("options-music-on") || Shown("options-lang-default"));

		// Back: the pause screen again, in French, over the level's camera; resuming keeps the sounds off.
		Tap(ScreenPoint(GameObject.Find("Back")));
		// Unity's overloaded == treats a destroyed object as null, so this checks that the options
		// root was removed.
		Assert.True(GameObject.Find("Options") == null);
		Assert.True(GameManager.PauseScreenDisplayed);
		Assert.True(levelCamera.gameObject.activeSelf);
		// The mission title is read again in French; the objective test sees the English "World 1
		// - Mission 1".
		Assert.Equal("Monde 1 - Mission 1", GameObject.Find("MissionText").GetComponent<GUIText>().text);
		Tap(PauseButton());
		Assert.False(GameManager.Paused);
		// Resuming restores from the options, and both sounds and music are now off.
		Assert.True(mine.audio.mute);
		Assert.True(music.mute);
		AssertNoException();
	}

	[Fact]
	public void OptionsBackButtonReturnsToThePreviousSceneElseToItsOwnLevel() {
		Scenes();
		// Booted directly, Options has no earlier scene, so Back uses its own level name,
		// "Splash".
		Boot("Options");
		Frames(1);
		// Pause mode is on only when Options is opened from the pause screen.
		Assert.False(SoundManager.pauseMode);
		Tap(ScreenPoint(GameObject.Find("Back")));
		FramesUntil("Splash");
		Assert.Equal("Splash", Application.loadedLevelName);

		// Setting SceneToLoad drives the loading manager: first to WorldSelect, then to Options,
		// so WorldSelect becomes the previous scene.
		SceneLoading.SceneToLoad = "WorldSelect";
		FramesUntil("WorldSelect");
		SceneLoading.SceneToLoad = "Options";
		FramesUntil("Options");
		Tap(ScreenPoint(GameObject.Find("Back")));
		// With an earlier scene known, Back goes there instead of to "Splash".
		FramesUntil("WorldSelect");
		Assert.Equal("WorldSelect", Application.loadedLevelName);
		AssertNoException();
	}
	#endregion

	#region Job 16: music and sounds
	private static MusicProducer PlaceMusic(MusicProducer.MusicSelection selection, string key, params AudioClip[] clips) {
		GameObject go = Place("Music", typeof(MusicProducer));
		MusicProducer producer = go.GetComponent<MusicProducer>();
		// Each track's key is its clip's name, so the Specific selection with key "deep" picks the
		// clip named "deep".
		producer.items = clips.Select(clip => new MusicProducerItem { key = clip.name, musicClip = clip }).ToList();
		// The play-on-awake settings are filled in before activation because the producer uses
		// them when it starts.
		producer.playOnAwake = true;
		producer.playOnAwakeSelection = selection;
		producer.playOnAwakeSpecificKey = key;
		go.SetActive(true);
		return producer;
	}

	[Fact]
	public void Job16_MusicProducerPlaysAcrossLevelsFollowingTheSubmarineAndObeysTheMusicOption() {
		// "WorldSelect" does not start with "M", so Scenes gives it only a camera.
		BootLevel("WorldSelect");
		AudioClip[] clips = { Clip("calm", 60f), Clip("deep", 60f) };
		MusicProducer music = PlaceMusic(MusicProducer.MusicSelection.Random, null, clips);
		Frames(1);
		Assert.Contains(music.audio.clip, clips);
		Assert.True(music.audio.isPlaying);
		Assert.Equal(music.audio.clip.name, MusicProducer.PlayingMusicKey);

		// In each level, the level's producer asks for its track and leaves; the first one plays it there.
		GameObject sub = null;
		// The callback is wrapped rather than replaced, so levels still get their normal contents
		// before the submarine is added.
		Action<string> place = EngineHost.PlaceScene;
		EngineHost.PlaceScene = scene => {
			place(scene);
			if (scene.StartsWith("M")) {
				sub = Submarine(new Vector3(40f, -60f, 0f), typeof(AudioListener));
				sub.SetActive(true);
			}
			if (scene == "M2L2") {
				// Only M2L2 gets a second producer, which asks for "deep"; the assertions after
				// that load check that only the first producer remains.
				PlaceMusic(MusicProducer.MusicSelection.Specific, "deep", clips);
			}
		};
		// The music's listener replaces the submarine's, and follows it.
		Application.LoadLevel("M1T1");
		Frames(2);
		// The submarine's AudioListener is gone after the load.
		Assert.Null(sub.GetComponent<AudioListener>());
		sub.transform.position = new Vector3(-300f, 20f, 0f);
		Frames(1);
		// One frame later the music object is at the submarine's new position, (-300, 20, 0).
		Assert.Equal(sub.transform.position, music.transform.position);

		Application.LoadLevel("M2L2");
		Frames(2);
		// Assert.Same shows that the producer from WorldSelect survived both loads and is the only
		// one left; it switched to clips[1].
		Assert.Same(music, Object.FindObjectsOfType<MusicProducer>().Single());
		Assert.Equal("deep", MusicProducer.PlayingMusicKey);
		Assert.Same(clips[1], music.audio.clip);
		Assert.Equal(sub.transform.position, music.transform.position);

		// The music option mutes it and unmutes it.
		SoundManager.MusicMutedOptions = true;
		Assert.True(music.audio.mute);
		SoundManager.MusicMutedOptions = false;
		Assert.False(music.audio.mute);
		AssertNoException();
	}
	#endregion

	#region Job 17: dialogs and tutorial
	// The dialog and character databases of DialogTests, with the art they name.
	private static void DialogResources() {
		// The resources are set up by a private static method of DialogTests; GetMethod returns
		// null if that method is absent, and Invoke then throws a NullReferenceException.
		typeof(DialogTests).GetMethod("DialogResources", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
	}

	private static GameObject PlaceDialog(bool withActivator) {
		GameObject go = Place("Dialog", typeof(EchoesDialogController));
		EchoesDialogController dialog = go.GetComponent<EchoesDialogController>();
		// Resources.Load returns null when nothing is at that path, leaving the dialog without a
		// database.
		dialog.dialogDatabase = Resources.Load<DialogDatabase>("Dialogs/test-dialogs");
		dialog.characterDatabase = Resources.Load<CharacterDatabase>("Dialogs/test-characters");
		dialog.dialogKey = "intro";
		// The activator is optional: the first dialog checks that it fires at the end, and the
		// second runs without one.
		if (withActivator) {
			go.AddComponent<BasicActivator>();
		}
		go.SetActive(true);
		return go;
	}

	[Fact]
	public void Job17_EchoesDialogPausesTheLevelThroughItsSentencesAndFiresItsActivatorAtTheEnd() {
		BootLevel();
		DialogResources();
		GameObject go = PlaceDialog(true);
		BasicActivator activator = go.GetComponent<BasicActivator>();
		// Sixty frames, one second, let the dialog open and show its first sentence.
		Frames(60);
		TextMesh text = go.GetComponentInChildren<TextMesh>();
		Assert.Equal("Dive!", text.text);
		// Paused, and only the dialog's buttons take touches meanwhile.
		Tap(PauseButton());
		Assert.True(GameManager.Paused);

		Vector2 next = Centre(go.GetComponentInChildren<DialogNextSentenceButton>());
		Tap(next);
		Frames(60);
		Assert.Equal("Aye, captain.", text.text);
		Tap(next);
		Frames(60);
		// After the second and last sentence the dialog object is destroyed.
		Assert.True(go == null);
		Assert.True(activator.Active);
		Assert.False(GameManager.Paused);
		Assert.Equal(1f, Time.timeScale);

		// A dialog opened on a paused game leaves it paused.
		GameManager.TogglePause();
		go = PlaceDialog(false);
		Frames(60);
		next = Centre(go.GetComponentInChildren<DialogNextSentenceButton>());
		Tap(next);
		Frames(60);
		Tap(next);
		Frames(60);
		Assert.True(go == null);
		Assert.True(GameManager.Paused);
		AssertNoException();
	}

	// The overlay's sequence runs on unscaled time while the game is paused (time scale 0).
	[Fact]
	public void Job17_LevelObjectiveScreenShowsTheMissionWhilePausedAndEndsByResuming() {
		BootLevel();
		GameObject go = Place("Objective", typeof(LevelObjectiveScreen), typeof(BasicActivator));
		// NameToLayer gives the index of the "Dialogs" layer; once the screen ends,
		// activeButtonLayers is -1, every bit set, so all layers take touches again.
		go.layer = LayerMask.NameToLayer("Dialogs");
		BasicActivator activator = go.GetComponent<BasicActivator>();
		go.SetActive(true);
		Frames(1);
		Assert.True(GameManager.Paused);
		Assert.Equal(0f, Time.timeScale);
		GUIText[] texts = go.GetComponentsInChildren<GUIText>();
		// The first GUIText holds the world and mission title, and the second holds the objective.
		Assert.Equal("World 1 - Mission 1", texts[0].text);
		Assert.Equal("Mission\n\nReach the 2 checkpoints", texts[1].text);
		float time = Time.time;

		// Faded in over half a second, held 3 s, faded out over half a second.
		Frames(60);
		Assert.Equal(1f, texts[0].color.a);
		// 60 + 170 = 230 frames is about 3.83 s, still short of 0.5 + 3 + 0.5 = 4 s, so the
		// overlay is still there.
		Frames(60 * 3 - 10);
		Assert.True(go != null);
		Assert.True(GameManager.Paused);
		// Time.time has not moved because the time scale is 0, yet the sequence still advanced.
		Assert.Equal(time, Time.time);
		// 250 frames is more than the 240 that 4 s take, so the overlay has ended and the game has
		// resumed.
		Frames(20);
		Assert.True(go == null);
		Assert.False(GameManager.Paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(activator.Active);
		Assert.Equal(-1, AbstractButton.activeButtonLayers.value);
		AssertNoException();
	}

	[Fact]
	public void Job17_TutorialIndicatorOfM1T3ShowsTheHiddenControlsOnceSonarIsTapped() {
		BootLevel("M1T3");
		// A plain AbstractButton is used as the sonar button that the controller and the indicator
		// both watch.
		GameObject sonar = PlaceButton("SonarButton", new Vector3(300f, -300f, 0f), typeof(AbstractButton));
		sonar.SetActive(true);
		GameObject bar = Place("Bar", typeof(TwoButtonControlBar));
		bar.SetActive(true);
		GameObject sub = Submarine(Vector3.zero, typeof(SonarEmitter), typeof(ControlsDisplayManager));
		sub.GetComponent<SonarEmitter>().activeEmitter = true;
		// The emitter is active and visible from the start, so tapping the sonar emits a wave.
		sub.GetComponent<SonarEmitter>().hiddenAtStart = false;
		SubmarineController controller = sub.GetComponent<SubmarineController>();
		controller.sonarButton = sonar.GetComponent<AbstractButton>();
		// One bar serves as both the propulsion and the direction bar, so one activeSelf check
		// covers both.
		controller.propulsionBar = controller.directionBar = bar.GetComponent<TwoButtonControlBar>();
		ControlsDisplayManager controls = sub.GetComponent<ControlsDisplayManager>();
		// Both controls start hidden, which is why the bar is inactive after the first frame.
		controls.displayDirection = controls.displayPropulsion = false;
		sub.SetActive(true);
		GameObject hint = Place("Hint", typeof(TutorialIndicatorM1T3));
		TutorialIndicatorM1T3 indicator = hint.GetComponent<TutorialIndicatorM1T3>();
		indicator.sonarButton = sonar.GetComponent<AbstractButton>();
		indicator.controlsDisplayManager = controls;
		indicator.pointsToward = TextAnchor.LowerRight;
		indicator.arrow = Child(hint, "Arrow").transform;
		hint.SetActive(true);
		Frames(1);
		Assert.False(bar.activeSelf);
		Assert.True(sonar.activeSelf);
		// Hidden until an activator shows it, its arrow pointing down right.
		Assert.False(hint.activeSelf);
		// The indicator's own SetActive method is called here, not the GameObject's.
		indicator.SetActive(true);
		Assert.True(hint.activeSelf);
		// LowerRight turns the arrow to 315 degrees, that is -45, while the hint itself stays
		// unrotated.
		Assert.Equal(315f, indicator.arrow.eulerAngles.z, 3);
		Assert.Equal(0f, hint.transform.eulerAngles.z, 3);

		// Tapping the sonar shows the hidden controls, destroys the hint and counts one wave in
		// the GameManager.
		Tap(ScreenPoint(sonar));
		Assert.True(bar.activeSelf);
		Assert.True(hint == null);
		Assert.Equal(1, Object.FindObjectOfType<GameManager>().Waves);
		AssertNoException();
	}
	#endregion

	#region Job 18: debug build HUD
	[Fact]
	public void Job18_DebugBuildShowsTheFrameRateAndThePoolCountsOnLevels() {
		// The debug flag is static and is set before the level boots, so the level comes up with
		// the HUD objects.
		Debug.isDebugBuild = true;
		BootLevel();
		GUIText fps = Object.FindObjectOfType<HUDFPS>().guiText;
		// The stats text is found by its starting text, which shows 0 SonarWave objects at first.
		GUIText stats = Object.FindObjectsOfType<GUIText>().Single(t => t.text.StartsWith("Pool<SonarWave>: 0 / "));
		// Another one started with no frame rate target set.
		Application.targetFrameRate = -1;
		GameObject free = Place("FreeFPS", typeof(GUIText), typeof(HUDFPS));
		free.SetActive(true);
		// 70 frames at 1/60 s each read as "60.00 fps", with two decimals, shown in green.
		Frames(70);
		Assert.Equal("60.00 fps", fps.text);
		Assert.Equal("60.00 fps", free.guiText.text);
		Assert.Equal(Color.green, fps.material.color);
		// 70 frames of 0.1 s each mean 10 fps for 7 s, long enough for both counters to turn red.
		for (int i = 0; i < 70; i++) {
			EngineHost.Frame(0.1f);
		}
		Assert.Equal(Color.red, fps.material.color);
		Assert.Equal(Color.red, free.guiText.material.color);

		// Allocating one wave from the pool changes the count from 0 to 1 on the next frame.
		GameObjectPool.GetInstance("SonarWave").Allocate(Vector3.zero, Quaternion.identity);
		Frames(1);
		Assert.StartsWith("Pool<SonarWave>: 1 / ", stats.text);
		Assert.EndsWith("Screen: 1024x768px - Ratio: 1", stats.text);
		Application.LoadLevel("WorldSelect");
		Frames(1);
		// WorldSelect is not a level, so the stats text is disabled there.
		Assert.False(stats.enabled);
		AssertNoException();
	}
	#endregion

	#region Job 19: small behaviours placed in scenes
	[Fact]
	public void Job19_ButtonBehavioursLogEmphasizeAndDragUnderTheFinger() {
		MainCamera();
		GameObject go = PlaceButton("Test", Vector3.zero, typeof(AbstractButton), typeof(TestButton), typeof(ButtonEmphasizer));
		go.SetActive(true);
		// (512, 384) is the centre of the 1024 x 768 screen, which is where the button at the
		// origin appears.
		Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(512f, 384f), phase = TouchPhase.Began });
		Frames(1);
		// While pressed, the emphasizer scales the button by 1.25, from (100, 100, 1) to (125,
		// 125, 1.25), and releasing restores the original scale.
		Assert.Equal(new Vector3(125f, 125f, 1.25f), go.transform.localScale);
		Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(512f, 384f), phase = TouchPhase.Ended });
		Frames(1);
		Assert.Equal(new Vector3(100f, 100f, 1f), go.transform.localScale);
		// The log records the callbacks in this order: press, enter, push, release, input up, then
		// click.
		Assert.Equal(new[] { "InputDown", "Enter", "Pushed", "Released", "InputUp", "Clicked" }, EngineHost.Log);

		// Dragged by a point 10 pixels off its centre, it keeps that point under the pointer.
		GameObject drag = PlaceButton("Drag", new Vector3(200f, 0f, 0f), typeof(DragAndDrop));
		drag.SetActive(true);
		// The drag object's centre is at (712, 384) on screen, so (722, 394) grabs it 10 pixels
		// right of and above its centre.
		Input.mousePosition = new Vector3(722f, 394f, 0f);
		Input.SetTouches(new Touch { fingerId = 1, position = Input.mousePosition, phase = TouchPhase.Began });
		Frames(1);
		// The pointer moves by (100, 100), so the object follows to (300, 100, 0), one world unit
		// per pixel here.
		Input.mousePosition = new Vector3(822f, 494f, 0f);
		Frames(1);
		AssertNear(new Vector3(300f, 100f, 0f), drag.transform.position);
		Input.SetTouches(new Touch { fingerId = 1, position = Input.mousePosition, phase = TouchPhase.Ended });
		Frames(1);
		// After the touch ends, moving the pointer to (600, 400) leaves the object where it was.
		Input.mousePosition = new Vector3(600f, 400f, 0f);
		Frames(1);
		AssertNear(new Vector3(300f, 100f, 0f), drag.transform.position);
	}

	[Fact]
	public void Job19_MeshAndTextureBehavioursShapeTheirMeshesTexturesAndMaterials() {
		MainCamera();
		// A nine-slice plane of 3 x 1.5 centred on its pivot; resizing moves the same mesh's vertices.
		NineScaleGridPlane plane = new GameObject("Plane").AddComponent<NineScaleGridPlane>();
		plane.UpdateMesh();
		Mesh mesh = plane.GetComponent<MeshFilter>().sharedMesh;
		// A 4 x 4 grid gives 16 vertices, indices 0 to 15; vertex 0 is the corner at half of 3 by
		// 1.5, and vertex 5, in the second row and second column, lies a third of the way in, with
		// UV (1/3, 1/3).
		Assert.Equal(new Vector3(-1.5f, -0.75f, 0f), mesh.vertices[0]);
		Assert.Equal(new Vector3(-0.5f, -0.25f, 0f), mesh.vertices[5]);
		Assert.Equal(new Vector2(1f / 3f, 1f / 3f), mesh.uv[5]);
		// The nine cells, each made of two triangles of three indices, give 9 x 2 x 3 = 54
		// indices.
		Assert.Equal(54, mesh.triangles.Length);
		Assert.Equal(15, mesh.triangles.Max());
		plane.width = 6f;
		plane.UpdateMesh();
		// Resizing to width 6 rewrites the same mesh instance, and its last corner moves to (3,
		// 0.75).
		Assert.Same(mesh, plane.GetComponent<MeshFilter>().sharedMesh);
		Assert.Equal(new Vector3(3f, 0.75f, 0f), mesh.vertices[15]);

		// A quad's UVs slide between two rectangles.
		GameObject quad = Place("Quad", typeof(MeshFilter), typeof(QuadTextureAnimator));
		// The quad is given a four-entry UV array before activation so the animator has UVs to
		// write.
		quad.GetComponent<MeshFilter>().mesh.uv = new Vector2[4];
		quad.SetActive(true);
		QuadTextureAnimator animator = quad.GetComponent<QuadTextureAnimator>();
		animator.Phase = 0.5f;
		// At phase 0.5 the first UV sits at (0.25, 0.25), and at phase 2 the second UV reaches (1,
		// 1).
		Assert.Equal(new Vector2(0.25f, 0.25f), quad.GetComponent<MeshFilter>().mesh.uv[0]);
		animator.Phase = 2f;
		Assert.Equal(new Vector2(1f, 1f), quad.GetComponent<MeshFilter>().mesh.uv[1]);

		// A right click stamps a soft circle; a left click grows a green square, kept once done.
		GameObject draw = Place("Draw", typeof(TestDrawToTexture));
		draw.GetComponent<TestDrawToTexture>().textureSize = new Vector2(70f, 60f);
		draw.SetActive(true);
		GUITexture texture = draw.GetComponent<GUITexture>();
		// A requested width of 70 ends as a texture 64 pixels wide.
		Assert.Equal(64, texture.texture.width);
		Input.mousePosition = new Vector3(512f, 384f, 0f);
		// A right button press at the screen centre stamps the circle, giving a clear pixel at
		// (27, 37) and a white one at (27, 50).
		Input.SetMouseButtonDown(1);
		Frames(1);
		Texture2D pixels = (Texture2D) texture.texture;
		Assert.Equal(Color.clear, pixels.GetPixel(27, 37));
		Assert.Equal(Color.white, pixels.GetPixel(27, 50));
		Input.SetMouseButtonDown(0);
		// 602 frames give the square about 10 s to grow, plus 2 frames for the finished square to
		// be kept.
		Frames(60 * 10 + 2);
		pixels = (Texture2D) texture.texture;
		Assert.Equal(Color.green, pixels.GetPixel(30, 30));
		Assert.Equal(Color.white, pixels.GetPixel(45, 30));

		// A material's float animated from its value up to 1, then round again.
		GameObject tester = Place("Tester", typeof(MeshRenderer), typeof(MaterialTester));
		// _Phase starts at 0.2; 31 frames later it is 0.7, a rise of 0.5 in about half a second.
		tester.renderer.material.SetFloat("_Phase", 0.2f);
		tester.GetComponent<MaterialTester>().properties = new System.Collections.Generic.List<MaterialTesterProperty> { new MaterialTesterProperty() };
		tester.SetActive(true);
		Frames(31);
		Assert.Equal(0.7f, tester.renderer.material.GetFloat("_Phase"), 3);
		Frames(30);
		// Thirty more frames would carry it past 1, so it has wrapped round to between 0 and 0.3.
		Assert.InRange(tester.renderer.material.GetFloat("_Phase"), 0f, 0.3f);

		// The spot's hidden renderer gives the shaders its world-to-local matrix.
		GameObject spot = Place("Spot", typeof(MeshRenderer), typeof(SpotTextureProducer));
		spot.SetActive(true);
		spot.transform.position = new Vector3(40f, 30f, 0f);
		Frames(1);
		Assert.False(spot.renderer.enabled);
		// The global matrix maps the spot's own world position, (40, 30, 0), to the origin, as a
		// world-to-local matrix does.
		Assert.Equal(Vector3.zero, Shader.GetGlobalMatrix("_SpotMatrix").MultiplyPoint3x4(new Vector3(40f, 30f, 0f)));

		// The ring across angle 0 draws with balanced matrices.
		GameObject ring = Place("Ring", typeof(TestJaugeRing));
		// The range from -30 to 30 crosses angle 0, and an identity modelview after drawing shows
		// every matrix push was matched by a pop.
		ring.GetComponent<TestJaugeRing>().angleRange = new AngleRange(-30, 30);
		ring.SetActive(true);
		Frames(1);
		Assert.Equal(Matrix4x4.identity, GL.modelview);
		AssertNoException();
	}

	[Fact]
	public void Job19_SceneHelpersNavigateShadowSortAndKeepDebugObjects() {
		// Keyboard navigation follows the routes of the active map, past disabled targets only in debug builds.
		KeyboardNavManager nav = KeyboardNavManager.GetInstance();
		GUIText[] items = { new GameObject("Play").AddComponent<GUIText>(), new GameObject("Options").AddComponent<GUIText>(), new GameObject("Credits").AddComponent<GUIText>() };
		string changes = "";
		// Each change is logged as map:from>to, with "-" when there was no active component
		// before.
		nav.ActiveComponentChanged += (map, from, to) => changes += map + ":" + (from == null ? "-" : from.name) + ">" + to.name + " ";
		nav.CreateMap("menu");
		nav.AddRoute("menu", items[0], down: items[1]);
		nav.AddRoute("menu", items[1], up: items[0], down: items[2]);
		nav.AddRoute("menu", items[2], up: items[1]);
		Input.SetButtonDown("Nav Down");
		Frames(1);
		// With Credits disabled, the next Nav Down leaves Options active in a normal build.
		items[2].enabled = false;
		Input.SetButtonDown("Nav Down");
		Frames(1);
		Assert.Same(items[1], nav.ActiveComponent);
		// The debug flag stays true from here, so the next Nav Down reaches the disabled Credits
		// and the first Cheats object is placed in a debug build.
		Debug.isDebugBuild = true;
		Input.SetButtonDown("Nav Down");
		Frames(1);
		Assert.Equal("menu:->Play menu:Play>Options menu:Options>Credits ", changes);

		// A text's shadow follows its text and fades with it.
		GameObject text = Place("Title", typeof(TextMesh), typeof(TextShadow));
		text.transform.parent = new GameObject("Panel").transform;
		text.transform.localPosition = new Vector3(1f, 2f, 0f);
		text.GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, 0.5f);
		text.SetActive(true);
		text.GetComponent<TextMesh>().text = "Mission";
		Frames(1);
		// The shadow is created as a sibling under Panel, and it is the only other TextMesh there.
		TextMesh shadow = text.transform.parent.GetComponentsInChildren<TextMesh>().Single(t => t.gameObject != text);
		Assert.Equal("Mission", shadow.text);
		Assert.Equal(new Color(0f, 0f, 0f, 0.5f), shadow.color);
		// The shadow sits at the text's position plus (0.01, -0.01, 0.1): (1, 2, 0) becomes (1.01,
		// 1.99, 0.1), in black with the text's alpha of 0.5.
		Assert.Equal(new Vector3(1.01f, 1.99f, 0.1f), shadow.transform.localPosition);
		text.SetActive(false);
		Assert.False(shadow.gameObject.activeSelf);

		GameObject sprite = Place("Sprite", typeof(SpriteRenderer), typeof(SortingLayerSetter));
		sprite.GetComponent<SortingLayerSetter>().sortingLayerName = "Foreground";
		sprite.GetComponent<SortingLayerSetter>().sortingOrder = 3;
		sprite.SetActive(true);
		// The sorting layer and order are already applied at activation, with no frame run.
		Assert.Equal("Foreground", sprite.renderer.sortingLayerName);
		Assert.Equal(3, sprite.renderer.sortingOrder);

		// Debug-only objects stay in debug builds and go in release builds.
		GameObject kept = Place("Cheats", typeof(DebugOnly));
		kept.SetActive(true);
		Debug.isDebugBuild = false;
		GameObject gone = Place("Cheats", typeof(DebugOnly));
		gone.SetActive(true);
		// Both objects are activated before the frame, yet only the one placed while the debug
		// flag was true survives; the flag's value when an object is placed decides its fate.
		Frames(1);
		Assert.True(kept != null);
		Assert.True(gone == null);
		AssertNoException();
	}
	#endregion

	#region Rules: pause toggling, sound muting
	[Fact]
	public void TogglePauseWithoutTheScreenStopsTheSubmarineAndPauseScreenDisplayedHidesOrShowsTheScreen() {
		// With no level booted, toggling leaves the game unpaused.
		GameManager.TogglePause();
		Assert.False(GameManager.Paused);
		BootLevel();
		GameObject sub = Submarine(Vector3.zero);
		sub.SetActive(true);
		Rigidbody2D body = sub.rigidbody2D;
		body.velocity = new Vector2(5f, 0f);
		GameManager.TogglePause();
		Assert.True(GameManager.Paused);
		// Pausing puts the submarine's body to sleep even though it had a velocity of 5, and
		// resuming wakes it.
		Assert.True(body.IsSleeping());
		Assert.False(GameManager.PauseScreenDisplayed);
		GameManager.TogglePause();
		Assert.False(body.IsSleeping());

		// Before the screen was ever built, setting it shown changes nothing.
		GameManager.PauseScreenDisplayed = true;
		Assert.False(GameManager.PauseScreenDisplayed);
		Tap(PauseButton());
		GameObject pause = GameObject.Find("PauseButton");
		GameManager.PauseScreenDisplayed = false;
		Assert.False(GameManager.PauseScreenDisplayed);
		// Once the screen is built, hiding it deactivates the "PauseButton" object, and showing it
		// again reactivates it.
		Assert.False(pause.activeSelf);
		GameManager.PauseScreenDisplayed = true;
		Assert.True(pause.activeSelf);
		Assert.True(GameManager.PauseScreenDisplayed);

		// Loading a scene resumes the game and hides the screen.
		Application.LoadLevel("M2L2");
		Frames(1);
		Assert.False(GameManager.Paused);
		Assert.False(GameManager.PauseScreenDisplayed);
		Assert.Equal(1f, Time.timeScale);
		AssertNoException();
	}

	[Fact]
	public void SoundManagerMutesByTheOptionsAndInPauseModeLetsTheOptionsGroupFollowIt() {
		AudioSource fx = new GameObject("Fx").AddComponent<AudioSource>();
		AudioSource lever = new GameObject("Lever").AddComponent<AudioSource>();
		SoundManager.AddFxSource(fx);
		// The lever's source is added to the "options" group, which pause mode treats apart from
		// the other effects.
		SoundManager.AddFxSource(lever, "options");
		Assert.False(fx.mute);

		// Muting always applies; unmuting waits for the option.
		SoundManager.FxMutedOptions = true;
		// Turning the option off stores 0 in PlayerPrefs and mutes every source.
		Assert.Equal(0, PlayerPrefs.GetInt("SoundFxEnabled"));
		Assert.True(fx.mute && lever.mute);
		SoundManager.FxMuted = false;
		// Unmuting fails while the option is off.
		Assert.True(fx.mute);
		// A group follows a change that matches the option, or one forced past it.
		SoundManager.SetFxGroupMute("options", false);
		// The group ignores an unmute that goes against the option; passing false as the third
		// argument forces it through.
		Assert.True(lever.mute);
		SoundManager.SetFxGroupMute("options", false, false);
		Assert.False(lever.mute);
		AudioSource late = new GameObject("Late").AddComponent<AudioSource>();
		SoundManager.AddFxSource(late);
		// A source added while the option is off starts muted.
		Assert.True(late.mute);

		// In pause mode the option turned on unmutes only the options group.
		SoundManager.pauseMode = true;
		SoundManager.FxMutedOptions = true;
		Assert.True(lever.mute);
		SoundManager.FxMutedOptions = false;
		// Turning the option back on during pause mode unmutes only the options group; the other
		// effects stay muted.
		Assert.True(fx.mute);
		Assert.False(lever.mute);
		SoundManager.pauseMode = false;
		// Once pause mode ends, restoring from the options unmutes the plain effects, including
		// the late source.
		SoundManager.RestoreFromOptions();
		Assert.False(fx.mute || late.mute);
	}
	#endregion
}
