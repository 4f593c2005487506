/*
 * Runs the game session as one object that persists across scene loads. On first load it reads
 * levels.json into worlds and levels and restores saved stars and best scores from PlayerPrefs.
 * Each later scene load goes through OnLevelWasLoaded, which either hides the HUD or calls
 * ResetLevel; ResetLevel matches the scene name to a Level id and rebuilds the health, mine and
 * pause HUD. Gameplay code reports through MineFound, PushDamages, PushWave and PushCheckPoint,
 * and each of these ends with ShouldEndLevel, which Update also polls every frame. A finished
 * level either saves progress and loads the success scene, or loads the failure scene.
 */
using UnityEngine;
using System.Collections.Generic;
using MiteRa.CommonTools;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Tracking;
using MiteRa.CommonTools.Rating;
using MiteRa.CommonTools.Pools;
using Boomlagoon.JSON;

/// <summary>
/// Gère le jeu (affichage des informations, états, paramètres...)
/// </summary>
public class GameManager : MonoBehaviour {
	#region Exposed attributes
	public static bool drawWavePosition = false;
	#endregion

	#region Global variables
	/// <summary>
	/// Texte par défaut
	/// </summary>
	private static Material textMaterial;
	/// <summary>
	/// Référence vers l'instance du gestionnaire de jeu
	/// </summary>
	private static GameManager singleInstance;
	/// <summary>
	/// Référence vers l'instance de HUD de santé du sous marin (texte)
	/// </summary>
	private GUIText infosText;
	/// <summary>
	/// Count of exploded mines during current level
	/// </summary>
	private int explodedMines;
	/// <summary>
	/// Référence vers l'instance de HUD de mines trouvées
	/// </summary>
	private MineJauge minesJauge;
	/// <summary>
	/// Read once from the "health" entry of the "submarine" section in Awake. ResetLevel sets both
	/// the maximum and the current points of the health gauge to this value at each level start.
	/// </summary>
	private int maxSubmarineHealth;
	/// <summary>
	/// Référence vers l'instance de HUD de santé du sous marin
	/// </summary>
	private HealthJauge submarineHealthJauge;
	/// <summary>
	/// Real-time stamp of the last damage that was accepted. Time.realtimeSinceStartup ignores
	/// timeScale, so this interval keeps running while the game is paused.
	/// </summary>
	private float lastDamageTime;
	/// <summary>
	/// Created only in debug builds. UpdateDebugText rewrites it every frame with pool usage and
	/// screen size.
	/// </summary>
	private GUIText debugText;

	/// <summary>
	/// The wave count served during current level.
	/// </summary>
	private int waveCount;
	/// <summary>
	/// Holds the same World objects as worlds, in levels.json order. SetupWorldSelectors uses an
	/// index into this list to find the previous world, whose stars unlock the next one.
	/// </summary>
	private List<World> orderedWorlds;
	/// <summary>
	/// Keyed by the "id" number of each world. A repeated id makes Dictionary.Add throw during
	/// Awake.
	/// </summary>
	private Dictionary<int, World> worlds;
	/// <summary>
	/// Set by ResetLevel when a level loads, or by SelectWorld from the world menu.
	/// </summary>
	private World currentWorld;
	/// <summary>
	/// Null whenever the loaded scene name matches no level id. Several members below check for
	/// this and return defaults.
	/// </summary>
	private Level currentLevel;
	/// <summary>
	/// Score départ du niveau
	/// </summary>
	private int scoreBase;
	/// <summary>
	/// Malus du score par seconde passée
	/// </summary>
	private int malusPerSecond;
	/// <summary>
	/// Malus du score par vague sonar
	/// </summary>
	private int malusPerWave;
	/// <summary>
	/// Malus du score par point d'attaque
	/// </summary>
	private int malusPerDamagePoint;
	/// <summary>
	/// Bonus pour 0 point d'attaque
	/// </summary>
	private int bonusPerfect;
	/// <summary>
	/// Score perdu pendant l'avancée dans le niveau
	/// </summary>
	private int levelScore;
	/// <summary>
	/// Set by EndLevel when this run beats the stored best score, and cleared by ResetLevel.
	/// </summary>
	private bool isBestScore;
	/// <summary>
	/// Updated only when the scene name actually changes. The "Loading" scene returns before this
	/// point, so it is never recorded as the previous scene.
	/// </summary>
	private string previousSceneName;
	/// <summary>
	/// Nom de la scène en cours
	/// </summary>
	private string currentSceneName;
	/// <summary>
	/// Time.time when ResetLevel started the level. Time.time stops while timeScale is 0, so paused
	/// time does not count toward Duration.
	/// </summary>
	private float levelStartAt;
	/// <summary>
	/// Zero means the level is still running. OnLevelEndingComplete sets it, and from then on
	/// Duration and LevelIsEnded report the frozen end time.
	/// </summary>
	private float levelEndAt;
	/// <summary>
	/// Set once ShouldEndLevel commits to ending the level. Later calls then return early instead
	/// of scheduling a second ending.
	/// </summary>
	private bool levelIsEnding;
	/// <summary>
	/// A new list is created by each ResetLevel. Until the first level loads it is null, and
	/// PushCheckPoint ignores calls made in that state.
	/// </summary>
	private List<string> checkPoints;

	/// <summary>
	/// Changed only by TogglePause.
	/// </summary>
	private bool _paused;
	/// <summary>
	/// Built lazily by BuildPauseControls as a child of this object. It holds the background, the
	/// three buttons and the mission text.
	/// </summary>
	private GameObject pauseScreenRoot;
	/// <summary>
	/// Screen area where OnGUI draws the captured map while the pause screen is shown.
	/// BuildPauseControls computes it.
	/// </summary>
	private Rect pauseMapRect;
	/// <summary>
	/// Off-screen orthographic camera. It renders only when CaptureMap calls Render.
	/// </summary>
	private Camera pauseCam;
	private GUITexture pauseButton;
	private Texture2D pauseOffTexture, pauseOnTexture;
	/// <summary>
	/// Shared by CaptureMap (the pause map) and CaptureScreen (the unblurred end-of-level frame).
	/// Its contents come from whichever of the two ran last.
	/// </summary>
	private RenderTexture captureTexture;
	private RenderTexture blurredTexture;
	/// <summary>
	/// CPU-side copy of the blurred end-of-level image, exposed through CaptureTexture. It keeps
	/// its pixels even after the render textures are reused.
	/// </summary>
	private Texture2D savedBlurredTexture;
	private Material pauseMapMaterial;
	#endregion

	#region Unity callbacks
	/// <summary>
	/// Only the first instance survives. A later one removes this component before it touches any
	/// shared state, so configuration and saved progress load once per run.
	/// </summary>
	private void Awake() {
		if (singleInstance != null) {
			DestroyImmediate(this);
			return;
		}
		singleInstance = this;
		// The HUD objects created later are also marked DontDestroyOnLoad, so they are built once
		// and then only enabled or disabled.
		DontDestroyOnLoad(gameObject);

		GoogleAnalytics.Init("UA-00000000-0");
		Application.targetFrameRate = 60;

		// Création des pools
		foreach (Object poolPrefab in Resources.LoadAll("Pools")) {
			// Each prefab under Resources/Pools is instantiated once. UpdateDebugText later reads
			// GameObjectPool instances by names such as "SonarWave".
			Instantiate(poolPrefab);
		}

		// Lecture de la configuration des niveaux
		TextAsset levelsAsset = Resources.Load<TextAsset>("levels.json");
		// levels.json has four sections read below: submarine, score, worlds and levels. Worlds
		// are built before levels because each level is attached to its world by id.
		JSONObject config = JSONObject.Parse(StringTools.CleanupJSONComments(levelsAsset.text));

		JSONObject submarineConfig = config.GetObject("submarine");
		// GetNumber gives a double, and the cast truncates it, so 3.9 becomes 3.
		maxSubmarineHealth = (int) submarineConfig.GetNumber("health");

		JSONObject scoreConfig = config.GetObject("score");
		// The score starts at base. It loses per_sonar_wave per wave and per_damage_point per lost
		// health point as they happen, and per_second per whole second at the end; perfect_bonus
		// is added if no damage was taken. Example: 10000 − 60 s × 10 − 2 waves × 100 + 500 =
		// 9700.
		scoreBase = (int) scoreConfig.GetNumber("base");
		malusPerSecond = (int) scoreConfig.GetNumber("per_second");
		malusPerDamagePoint = (int) scoreConfig.GetNumber("per_damage_point");
		malusPerWave = (int) scoreConfig.GetNumber("per_sonar_wave");
		bonusPerfect = (int) scoreConfig.GetNumber("perfect_bonus");

		JSONArray worldsConfig = config.GetArray("worlds");
		worlds = new Dictionary<int, World>(worldsConfig.Length);
		orderedWorlds = new List<World>(worldsConfig.Length);
		foreach (JSONValue worldValue in worldsConfig) {
			JSONObject worldObject = worldValue.Obj;
			World world = new World(worldObject);
			worlds.Add((int) worldObject.GetNumber("id"), world);
			orderedWorlds.Add(world);
		}

		JSONArray levelsConfig = config.GetArray("levels");
		foreach (JSONValue levelValue in levelsConfig) {
			JSONObject levelObject = levelValue.Obj;
			// If a level's "world" id has no matching world, the dictionary indexer throws
			// KeyNotFoundException and Awake stops here.
			worlds[(int) levelObject.GetNumber("world")].AddLevel(levelObject);
		}

		// Restauration des étoiles gagnées
		string savedStars = PlayerPrefs.GetString("LevelStars");
		// GetString returns an empty string when the key was never saved, so the first launch
		// skips restoring stars. The saved value maps each level id to an array of 0/1 numbers, as
		// written by EndLevel.
		if (savedStars != string.Empty) {
			JSONObject starsObject = JSONObject.Parse(savedStars);
			foreach (KeyValuePair<string, JSONValue> pair in starsObject) {
				// Entries for level ids that are no longer in levels.json are skipped, so old
				// saves still load.
				if (HasLevel(pair.Key)) {
					JSONArray stars = pair.Value.Array;
					for (int i = 0; i < stars.Length; i++) {
						// Any non-zero number counts as a gained star. Index i is the level's i-th
						// objective.
						GetLevelById(pair.Key).SetObjectiveStar(i, (int) stars[i].Number != 0);
					}
				}
			}
		}

		// Restauration des meilleurs scores
		string savedBestScores = PlayerPrefs.GetString("LevelBestScores");
		if (savedBestScores != string.Empty) {
			JSONObject bestScoresObject = JSONObject.Parse(savedBestScores);
			foreach (KeyValuePair<string, JSONValue> pair in bestScoresObject) {
				if (HasLevel(pair.Key)) {
					// Also skips ids with no matching level. The stored number is truncated to
					// int.
					GetLevelById(pair.Key).BestScore = (int) pair.Value.Number;
				}
			}
		}

		// The scene that is open at startup does not trigger OnLevelWasLoaded, so Awake records
		// its name and sets up a level or the world menu itself.
		currentSceneName = Application.loadedLevelName;
		ResetLevel();
		SetupWorldSelectors();
	}

	private void Update() {
		if (Debug.isDebugBuild) {
			UpdateDebugText();
		}
		// The end check runs every frame until the level has ended, while the level is the loaded
		// scene. levelEndAt stays 0 until OnLevelEndingComplete sets it.
		if (currentLevel != null && levelEndAt == 0 && Application.loadedLevelName == currentLevel.Id) {
			// With a zero delay, an objective that has just resolved ends the level in this same
			// frame.
			ShouldEndLevel(0f);
		}
	}
	#endregion
	
	#region Global properties
	/// <summary>
	/// Loaded from Resources on first access only, then cached in a static field shared by all
	/// callers.
	/// </summary>
	public static Material TextMaterial {
		get {
			if (textMaterial == null) {
				textMaterial = Resources.Load<Material>("Outlined Font (Arial)");
			}
			return textMaterial;
		}
	}
	#endregion

	#region Global methods
	/// <summary>
	/// Returns a rect centred on the origin. The halving uses integer division before the ratio is
	/// applied: a 129×64 texture at ratio 1 gives (-64, -32, 129, 64).
	/// </summary>
	private Rect PixelInsetFromTexture(Texture tex, float sizeRatio = 1) {
		return new Rect(-tex.width / 2 * sizeRatio, -tex.height / 2 * sizeRatio,
				tex.width * sizeRatio, tex.height * sizeRatio);
	}
	
	/// <summary>
	/// The first call builds the whole pause hierarchy. Later calls only refresh the mission text.
	/// Every call re-renders the map and recomputes pauseMapRect, so the scene must contain a
	/// "Lower ground" object and a main camera.
	/// </summary>
	private void BuildPauseControls() {
		GameObject mapFrame = GameObject.Find("Lower ground"),
		obj;
		GUITexture t;
		AutoAnchor aa;
		GUIText gt;
		
		if (pauseScreenRoot == null) {
			pauseScreenRoot = new GameObject();
			pauseScreenRoot.transform.parent = transform;
			DontDestroyOnLoad(pauseScreenRoot);
			
			// Fond
			obj = new GameObject();
			// This z is lower than the buttons and text at 100, so the background draws beneath
			// them.
			obj.transform.localPosition = new Vector3(0f, 0f, 99f);
			obj.transform.localScale = Vector3.forward;
			obj.transform.parent = pauseScreenRoot.transform;
			t = obj.AddComponent<GUITexture>();
			aa = obj.AddComponent<AutoAnchor>();
			aa.anchor = TextAnchor.LowerLeft;
			aa.offsetFromAnchor = Vector2.zero;
			aa.is2D = false;
			
			// A 1×1 white texture, tinted to a translucent dark grey, is stretched over the whole
			// orthographic view. Its size is orthographicSize × 2 × aspect wide by
			// orthographicSize × 2 high.
			Texture2D tmpTexture = new Texture2D(1, 1);
			tmpTexture.SetPixel(0, 0, Color.white);
			tmpTexture.Apply();
			t.texture = tmpTexture;
			t.color = new Color(1f / 4f, 1f / 4f, 1f / 4f, 1f / 4f);
			t.pixelInset = new Rect(0f, 0f,
				Camera.main.orthographicSize * 2f * Camera.main.aspect,
				Camera.main.orthographicSize * 2f);
			
			obj.AddComponent<ScreenResolutionAdapter>();
			
			DontDestroyOnLoad(obj);
			
			// Bouton "Retry"
			obj = new GameObject();
			obj.transform.localPosition = new Vector3(0f, 0f, 100f);
			obj.transform.localScale = Vector3.forward;
			obj.transform.parent = pauseScreenRoot.transform;
			t = obj.AddComponent<GUITexture>();
			t.texture = Resources.Load<Texture2D>("interf-btn-retry");
			t.pixelInset = PixelInsetFromTexture(t.texture);
			aa = obj.AddComponent<AutoAnchor>();
			aa.anchor = TextAnchor.UpperRight;
			// The buttons stack downward from the upper-right corner in steps of 104: retry at
			// 146, options at 250 and exit at 354.
			aa.offsetFromAnchor = new Vector2(42f, 42f + 104);
			aa.minimumScreenRatio = 1f;
			aa.is2D = false;
			
			ScreenResolutionAdapter btnScale = obj.AddComponent<ScreenResolutionAdapter>();
			btnScale.minimumScreenRatio = 1f;
			
			obj.AddComponent<RestartLevelButton>();

			DontDestroyOnLoad(obj);
			
			// Bouton "Options"
			obj = new GameObject();
			obj.transform.localPosition = new Vector3(0f, 0f, 100f);
			obj.transform.localScale = Vector3.forward;
			obj.transform.parent = pauseScreenRoot.transform;
			t = obj.AddComponent<GUITexture>();
			t.texture = Resources.Load<Texture2D>("interf-btn-options");
			t.pixelInset = PixelInsetFromTexture(t.texture);
			aa = obj.AddComponent<AutoAnchor>();
			aa.anchor = TextAnchor.UpperRight;
			aa.offsetFromAnchor = new Vector2(42f, 42f + 104 * 2);
			aa.minimumScreenRatio = 1f;
			aa.is2D = false;
			
			btnScale = obj.AddComponent<ScreenResolutionAdapter>();
			btnScale.minimumScreenRatio = 1f;
			
			LoadLevelButton lldBtn = obj.AddComponent<LoadLevelButton>();
			lldBtn.levelName = "Options";
			// Options loads additively, so the level stays underneath. OnLevelWasLoaded hides the
			// HUD when "Options" arrives.
			lldBtn.additive = true;

			DontDestroyOnLoad(obj);
			
			// Bouton "Retour"
			obj = new GameObject();
			obj.transform.localPosition = new Vector3(0f, 0f, 100f);
			obj.transform.localScale = Vector3.forward;
			obj.transform.parent = pauseScreenRoot.transform;
			t = obj.AddComponent<GUITexture>();
			t.texture = Resources.Load<Texture2D>("interf-btn-exit");
			t.pixelInset = PixelInsetFromTexture(t.texture);
			aa = obj.AddComponent<AutoAnchor>();
			aa.anchor = TextAnchor.UpperRight;
			aa.offsetFromAnchor = new Vector2(42f, 42f + 104 * 3);
			aa.is2D = false;
			aa.minimumScreenRatio = 1f;
			
			btnScale = obj.AddComponent<ScreenResolutionAdapter>();
			btnScale.minimumScreenRatio = 1f;
			
			lldBtn = obj.AddComponent<LoadLevelButton>();
			lldBtn.levelName = "WorldSelect";
			
			DontDestroyOnLoad(obj);
			
			// Mission text
			obj = new GameObject();
			obj.name = "MissionText";
			obj.transform.localPosition = new Vector3(0f, 0f, 100f);
			obj.transform.localScale = Vector3.forward;
			obj.transform.parent = pauseScreenRoot.transform;
			gt = obj.AddComponent<GUIText>();
			gt.font = Resources.Load<Font>("ARBONNIE");
			gt.fontSize = 48;
			gt.color = Color.white;
			gt.anchor = TextAnchor.UpperCenter;
			gt.alignment = TextAlignment.Center;

			aa = obj.AddComponent<AutoAnchor>();
			aa.anchor = TextAnchor.UpperCenter;
			aa.offsetFromAnchor = new Vector2(0f, 100f);
			aa.is2D = false;
			
			obj.AddComponent<ScreenResolutionAdapter>();
			
			DontDestroyOnLoad(obj);
		} else {
			// Later calls find the text by the name given to it when it was created.
			gt = pauseScreenRoot.transform.FindChild("MissionText")
				.GetComponent<GUIText>();
		}
		
		gt.text = MissionText;
		
		CaptureMap();
		// The frame is enlarged by 10% and scaled uniformly to fit an 870×540 box centred at (475,
		// 458), then converted to screen ratio. Example: frame 20×10 becomes 22×11; the ratio is
		// min(39.5, 49.1) = 39.5; the result is 870×435 at x 40, y 240.5.
		float width  = mapFrame.transform.localScale.x * 1.1f,
		height = mapFrame.transform.localScale.y * 1.1f;
		float ratioW = 870f / width,
		ratioH = 540f / height;
		float ratio = Mathf.Min(ratioW, ratioH);
		width  *= ratio;
		height *= ratio;
		pauseMapRect = new Rect(475f - width / 2f,
			458f - height / 2f,
			width, height);
		pauseMapRect = ScreenTools.PixelsToScreenRatio(pauseMapRect, 0f);
	}
	
	/// <summary>
	/// When showPauseScreen is true, this opens or closes the pause menu. When false, it only stops
	/// the submarine's input and puts its body to sleep, then wakes the body on resume. Callers
	/// should pass the same flag on both toggles. pauseButton must already exist, which ResetLevel
	/// ensures.
	/// </summary>
	public static void TogglePause(bool showPauseScreen = false) {
		if (singleInstance == null) {
			return;
		}
		singleInstance._paused = !singleInstance._paused;
		
		if (singleInstance._paused) {
			// A timeScale of 0 freezes Time.time, so Duration and any pending Invoke of the level
			// ending wait until the game resumes.
			Time.timeScale = 0f;
			
			if (singleInstance.pauseOnTexture == null) {
				singleInstance.pauseOnTexture = Resources.Load<Texture2D>("interf-btn-pause-on");
			}
			singleInstance.pauseButton.texture = singleInstance.pauseOnTexture;
			
			if (showPauseScreen) {
				singleInstance.BuildPauseControls();
				singleInstance.pauseScreenRoot.SetActive(true);
			} else {
				SubmarineController sc = FindObjectOfType<SubmarineController>();
				if (sc != null) {
					sc.ResetControls();
					sc.rigidbody2D.Sleep();
				}
			}
			// Resuming calls RestoreFromOptions rather than simply unmuting, so the player's saved
			// sound settings are applied again.
			SoundManager.FxMuted = true;
		} else {
			Time.timeScale = 1f;
			singleInstance.pauseButton.texture = singleInstance.pauseOffTexture;
			if (showPauseScreen) {
				if (singleInstance.pauseScreenRoot != null) {
					singleInstance.pauseScreenRoot.SetActive(false);
				}
			} else {
				SubmarineController sc = FindObjectOfType<SubmarineController>();
				if (sc != null) {
					sc.rigidbody2D.WakeUp();
				}
			}
			SoundManager.RestoreFromOptions();
		}
	}
	
	public static bool Paused {
		get {
			return singleInstance == null ? false : singleInstance._paused;
		}
	}

	/// <summary>
	/// Returns false when there is no instance or the pause screen was never built.
	/// </summary>
	public static bool PauseScreenDisplayed {
		get {
			return singleInstance == null || singleInstance.pauseScreenRoot == null
				? false : singleInstance.pauseScreenRoot.activeSelf;
		}
		set {
			
			// The setter shows or hides the pause screen, the pause button and the health text
			// together. Showing rebuilds the controls so the mission text and map are current.
			if (singleInstance != null && singleInstance.pauseScreenRoot != null) {
				singleInstance.pauseScreenRoot.SetActive(value);
				singleInstance.pauseButton.gameObject.SetActive(value);
				singleInstance.infosText.enabled = value;
				if (value) {
					singleInstance.BuildPauseControls();
				}
			}
		}
	}
	
	/// <summary>
	/// Needs both currentWorld and currentLevel to be set. Example: a DisplayedId of 2 reads the
	/// key "world02", and the first level of a world gives mission number 1.
	/// </summary>
	public string MissionText {
		get {
			string worldName = L10n.GetText("world0" + currentWorld.DisplayedId),
				missionName = string.Format(L10n.GetText("mission"), currentWorld.GetLevelIndex(currentLevel) + 1);
			return string.Format("{0} - {1}", worldName, missionName);
		}
	}
	
	/// <summary>
	/// Returns an empty string when there is no instance or no scene has been left yet.
	/// </summary>
	public static string PreviousScene {
		get {
			return singleInstance != null && singleInstance.previousSceneName != null
				? singleInstance.previousSceneName : string.Empty;
		}
	}
	
	/// <summary>
	/// HUD objects are created once and re-enabled on every level. If the loaded scene name matches
	/// no level, only the debug HUD may be created and the level state is left unchanged.
	/// </summary>
	public void ResetLevel() {
		Camera currentCam = Camera.main;
		float offsetY = ScreenTools.PixelToScreenRatio(10);

		// Crée les textes et images de HUD
		if (Debug.isDebugBuild && debugText == null) {
			GameObject obj = new GameObject();
			GUIText gt = obj.AddComponent<GUIText>();
			gt.anchor = TextAnchor.LowerCenter;
			gt.alignment = TextAlignment.Center;
			AutoAnchor aa = obj.AddComponent<AutoAnchor>();
			aa.anchor = TextAnchor.LowerCenter;
			aa.offsetFromAnchor = new Vector2(0f, - 10);
			obj.AddComponent<HUDFPS>();
			DontDestroyOnLoad(obj);
			
			Vector3 pos = currentCam.ScreenToViewportPoint(
				new Vector3(currentCam.pixelWidth / 2, currentCam.pixelHeight - offsetY, 0f));
			obj = new GameObject();
			obj.transform.position = pos;
			debugText = obj.AddComponent<GUIText>();
			debugText.anchor = TextAnchor.UpperCenter;
			debugText.alignment = TextAlignment.Center;
			debugText.color = Color.yellow;
			obj.AddComponent<ScreenResolutionAdapter>();
			DontDestroyOnLoad(obj);
		}
		
		// Scene names must equal level ids in levels.json for a scene to be treated as a level.
		currentLevel = GetLevelById(Application.loadedLevelName);
		
		if (currentLevel != null) {
			// Capture du monde dans une image
			Application.LoadLevelAdditive("CaptureScene");
			
			// Si le monde a changé, le mettre à jour
			if (currentWorld == null || currentWorld.Id != currentLevel.WorldId) {
				currentWorld = worlds[currentLevel.WorldId];
			}
			
			waveCount = 0;
			levelScore = scoreBase;
			isBestScore = false;
			// Clears only the stars gained in this run. Stars saved from earlier runs are kept.
			currentLevel.ResetObjectiveStarsForCurrentRun();
			
			// Crée les textes et images de HUD
			if (infosText == null) {
				GameObject obj = new GameObject();
				obj.transform.position = Vector3.up;
				infosText = obj.AddComponent<GUIText>();
				infosText.anchor = TextAnchor.MiddleCenter;
				infosText.alignment = TextAlignment.Center;
				infosText.fontSize = 32;
				// Shows "health / max health", refreshed by UpdateTexts.
				infosText.pixelOffset = new Vector2(137f, -37f);
				infosText.font = Resources.Load<Font>("ARBONNIE");
				obj.AddComponent<ScreenResolutionAdapter>();
				DontDestroyOnLoad(obj);
			}
			infosText.enabled = true;

			if (Debug.isDebugBuild) {
				debugText.enabled = true;
			}
			
			// Bouton pause
			if (pauseButton == null) {
				pauseOffTexture = Resources.Load<Texture2D>("interf-btn-pause");
				GameObject buttonObject = new GameObject();
				buttonObject.name = "PauseButton";
				buttonObject.transform.localPosition = new Vector3(0f, 0f, 100f);
				buttonObject.transform.localScale = Vector3.forward;
				pauseButton = buttonObject.AddComponent<GUITexture>();
				pauseButton.texture = pauseOffTexture;
				pauseButton.pixelInset = new Rect(0f, 0f,
					pauseOffTexture.width, pauseOffTexture.height);
				AutoAnchor a = buttonObject.AddComponent<AutoAnchor>();
				a.anchor = TextAnchor.UpperRight;
				a.offsetFromAnchor = new Vector2(
					10f + pauseButton.pixelInset.width,
					10f + pauseButton.pixelInset.height);
				a.minimumScreenRatio = 1f;
				
				ScreenResolutionAdapter sra = buttonObject.AddComponent<ScreenResolutionAdapter>();
				sra.minimumScreenRatio = 1f;
				AbstractButton ab = buttonObject.AddComponent<AbstractButton>();
				// A click opens or closes the full pause screen. The event reports the new pause
				// state.
				ab.Clicked += delegate(AbstractButton sender, Vector2 position) {
					TogglePause(true);
					GoogleAnalytics.SendEventWithBooleanValue("ui_action",
						"toogle_pause", "paused", Paused);
				};
				
				DontDestroyOnLoad(buttonObject);
			}
			pauseButton.gameObject.SetActive(true);
			
			// Jauge de santé sous marine
			if (submarineHealthJauge == null) {
				GameObject gameObj = Resources.Load<GameObject>("HealthJauge");
				gameObj = Instantiate(gameObj) as GameObject;
				submarineHealthJauge = gameObj.GetComponent<HealthJauge>();
				DontDestroyOnLoad(gameObj);
			}
			// The gauges are attached to the current scene's camera on every level.
			// OnLevelEndingComplete detaches them again, because a child is destroyed along with
			// its scene parent.
			submarineHealthJauge.gameObject.transform.parent = Camera.main.transform;
			submarineHealthJauge.gameObject.SetActive(true);
			submarineHealthJauge.MaxHealthPoints = maxSubmarineHealth;
			submarineHealthJauge.HealthPoints = maxSubmarineHealth;
			
			// Jauge de mines
			if (minesJauge == null) {
				GameObject gameObj = Resources.Load<GameObject>("MineJauge");
				gameObj = Instantiate(gameObj) as GameObject;
				minesJauge = gameObj.GetComponent<MineJauge>();
				DontDestroyOnLoad(gameObj);
			}
			minesJauge.gameObject.transform.parent = Camera.main.transform;
			minesJauge.gameObject.SetActive(true);
			
			// Démarrage du niveau
			levelStartAt = Time.time;
			levelEndAt = 0;
			levelIsEnding = false;
			checkPoints = new List<string>();
			
			// On récupère le nombre de mines à trouver
			Object[] objects = GameObject.FindObjectsOfType(typeof(Mine));
			int objMines = 0;
			foreach (Object obj in objects) {
				Mine mine = (Mine) obj;
				if (mine.isObjective) {
					objMines++;
				}
			}
			minesJauge.TotalMines = objMines;
			minesJauge.FoundMines = 0;
			explodedMines = 0;
			
			UpdateTexts();
		}
	}
	
	public void ReloadLevel() {
		GoogleAnalytics.SendEvent("ui_action", "reload_level");
		// Hands the current level id to the loading manager, which performs the load.
		MiteRa.CommonTools.SceneTools.LoadingManager.SceneToLoad = currentLevel.Id;
	}
	/// <summary>
	/// Goes to the level named by OnWin if this is a debug build, if that level is in the same
	/// world, or if its world is unlocked. Otherwise it returns to WorldSelect.
	/// </summary>
	public void LoadOnWinLevel() {
		string levelName = "WorldSelect";
		
		if (currentLevel.OnWin != string.Empty) {
			Level l = GetLevelById(currentLevel.OnWin);
			if (Debug.isDebugBuild
				|| l.WorldId == currentWorld.Id
				|| !worlds[l.WorldId].Locked)
			{
				levelName = l.Id;
			}
		}
		
		MiteRa.CommonTools.SceneTools.LoadingManager.SceneToLoad = levelName;
	}
	
	/// <summary>
	/// Does nothing while the objective is Unknown, or while it is Live and health is above zero.
	/// Otherwise it locks the controls, hides the pause button and finishes after the delay. Invoke
	/// follows timeScale, so a pause also holds the delay. Callers pass 1 s for a mine, 3 s for
	/// damage or a wave, and 2 s by default for a checkpoint.
	/// </summary>
	public void ShouldEndLevel(float endDelaySeconds = 0) {
		if (levelIsEnding) {
			return;
		}
		
		EndLevelCases objectiveStatus = LevelMainObjectiveStatus;
		if (objectiveStatus == EndLevelCases.Unknown) {
			return;
		}
		
		if (objectiveStatus != EndLevelCases.Live
			|| submarineHealthJauge.HealthPoints == 0) {
			
			SubmarineController sc = FindObjectOfType<SubmarineController>();
			if (sc != null) {
				sc.KillControls();
			}
			
			pauseButton.gameObject.SetActive(false);
			levelIsEnding = true;
			
			if (endDelaySeconds > 0) {
				Invoke("OnLevelEndingComplete", endDelaySeconds);
			} else {
				OnLevelEndingComplete();
			}
		}
	}
	
	/// <summary>
	/// Status and health are checked again here because they can change during the delay. Example:
	/// the objective is Completed, but a later hit drops health to 0, so the level fails.
	/// </summary>
	private void OnLevelEndingComplete() {
		
		// Freezes Duration for the scoring done in EndLevel and for the end screens.
		levelEndAt = Time.time;
		
		// On détache la jauge de santé sous marine
		submarineHealthJauge.gameObject.transform.parent = null;
		minesJauge.gameObject.transform.parent = null;
		
		bool completed = LevelMainObjectiveStatus == EndLevelCases.Completed;
		completed &= submarineHealthJauge.HealthPoints > 0;
		
		if (completed) {
			EndLevel();
		} else {
			GoogleAnalytics.SendEvent("game_event", "level_failed");
			Application.LoadLevel("LevelEndFail");
		}
	}
	
	/// <summary>
	/// True from OnLevelEndingComplete until the next ResetLevel sets levelEndAt back to 0.
	/// </summary>
	public bool LevelIsEnded {
		get {
			return levelEndAt != 0;
		}
	}
	
	/// <summary>
	/// Does nothing when no object has that name or the object has no GUIText.
	/// </summary>
	private void SetGUIText(string name, string text) {
		GameObject uiTextObject = GameObject.Find(name);
		if (uiTextObject != null) {
			GUIText ut = uiTextObject.GetComponent<GUIText>();
			if (ut != null) {
				ut.text = text;
			}
		}
	}
	
	/// <summary>
	/// Disables the HUD without destroying it, so ResetLevel can turn it back on. The null checks
	/// allow calls before any level has loaded.
	/// </summary>
	private void EndLevelDisableTexts() {
		// On détache les textes de HUD
		if (infosText != null) {
			infosText.enabled = false;
		}

		// On détache les textes de HUD
		if (Debug.isDebugBuild && debugText != null) {
			debugText.enabled = false;
		}

		if (pauseButton != null && pauseButton.gameObject != null) {
			pauseButton.gameObject.SetActive(false);
		}
		
		// On détache la jauge de santé sous marine
		if (submarineHealthJauge != null && submarineHealthJauge.gameObject != null) {
			submarineHealthJauge.gameObject.SetActive(false);
		}
		
		if (minesJauge != null && minesJauge.gameObject != null) {
			minesJauge.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Wave and damage penalties were already subtracted as they happened, so only the time penalty
	/// and perfect bonus are applied here. Stars are only ever set, never cleared. Every level's
	/// stars and best score are rewritten to PlayerPrefs, not just the current level's.
	/// </summary>
	private void EndLevel() {
		
		EndLevelDisableTexts();
		
		levelScore -= Duration * malusPerSecond;
		if (Damages == 0) {
			levelScore += bonusPerfect;
		}
		
		isBestScore = currentLevel.BestScore < levelScore;
		if (isBestScore) {
			currentLevel.BestScore = levelScore;
		}

		GoogleAnalytics.SendEventWithNumericValue("game_event", "level_completed",
			"score", levelScore);
		
		LevelObjective[] objectives = currentLevel.Objectives;
		for (int i = 0; i < objectives.Length; i++) {
			EndLevelCases status = objectives[i].Status(this);
			if (status == EndLevelCases.Completed) {
				currentLevel.SetObjectiveStar(i, true);
			}
		}
		
		JSONObject levelStars = new JSONObject(),
			levelBestScores = new JSONObject();
		foreach (KeyValuePair<int, World> pair in worlds) {
			foreach (KeyValuePair<string, Level> pair2 in pair.Value) {
				JSONArray stars = new JSONArray();
				// Exactly three entries are stored per level, matching the three-star display.
				for (int i = 0; i < 3; i++) {
					stars.Add(pair2.Value.GetObjectiveStar(i) ? 1d : 0d);
				}
				levelStars[pair2.Key] = stars;
				levelBestScores[pair2.Key] = pair2.Value.BestScore;
			}
		}
		PlayerPrefs.SetString("LevelStars", levelStars.ToString());
		PlayerPrefs.SetString("LevelBestScores", levelBestScores.ToString());
		PlayerPrefs.Save();
		
		// Inside world 1, wins skip the success screen until the world's last level has a star.
		// The current level's stars were set just above, so finishing that last level already
		// shows the success screen.
		if (currentWorld.Id != 1 || IsWorldComplete(1)) {
			CaptureScreen();
			Application.LoadLevel("LevelEndSuccess");
		} else {
			LoadOnWinLevel();
		}
		// Runs for every completed level, whichever scene follows.
		Rater.UserDidSignificantEvent(true);
	}
	
	private void OnGUI() {
		// Draws only during repaint events, while the pause screen is visible and a capture
		// exists. The unlit material is created once and reused.
		if (Event.current.type == EventType.repaint
			&& PauseScreenDisplayed && captureTexture != null) {
			
			if (pauseMapMaterial == null) {
				pauseMapMaterial = new Material(Shader.Find("Unlit/Texture"));
			}
			Graphics.DrawTexture(pauseMapRect, captureTexture, pauseMapMaterial);
		}
	}
	
	/// <summary>
	/// Reuses the texture when its size, depth and format all match. Otherwise it releases the old
	/// one and returns a new one, so callers must store the result. Contents are discarded in both
	/// cases.
	/// </summary>
	private RenderTexture BuildRenderTexture(RenderTexture texture,
		int width, int height, int depth, RenderTextureFormat format) {
		if (texture == null || texture.width != width || texture.height != height
			|| texture.depth != depth || texture.format != format) {
			
			if (texture != null) {
				texture.Release();
			}
			
			texture = new RenderTexture(width, height, depth, format);
		}
		texture.DiscardContents();
		
		return texture;
	}
	
	/// <summary>
	/// Renders the main camera's view into captureTexture, blurs it through the scene's "Blurring
	/// Camera" and "Blurring Surface", and copies the result to a Texture2D. If either object is
	/// missing, savedBlurredTexture keeps its earlier content.
	/// </summary>
	private void CaptureScreen() {
		int width  = Mathf.FloorToInt(Camera.main.pixelWidth);
		int height = Mathf.FloorToInt(Camera.main.pixelHeight);
		
		// First blur instance
		captureTexture = BuildRenderTexture(captureTexture,
			width, height, 16, RenderTextureFormat.ARGB32);
		
		RenderTexture prevBlurredTexture = blurredTexture;
		// Final blur
		blurredTexture = BuildRenderTexture(blurredTexture,
			width, height, 0, RenderTextureFormat.ARGB32);
		
		// A new Texture2D is made only on the first call or when the blurred target was recreated,
		// for example after a resolution change. This keeps ReadPixels writing into a texture of
		// matching size.
		if (savedBlurredTexture == null || prevBlurredTexture != blurredTexture) {
			savedBlurredTexture = new Texture2D(blurredTexture.width, blurredTexture.height,
				TextureFormat.RGB24, false);
		}
		
		// The camera copies the main camera's settings but stays disabled, so it renders only on
		// the explicit Render call.
		GameObject obj = new GameObject();
		Camera captureCamera = obj.AddComponent<Camera>();
		captureCamera.CopyFrom(Camera.main);
		captureCamera.cullingMask = ~32;
		captureCamera.targetTexture = captureTexture;
		captureCamera.enabled = false;
		captureCamera.Render();
		
		GameObject blurCameraObj = GameObject.Find("Blurring Camera"),
		blurSurface = GameObject.Find("Blurring Surface");
		
		if (blurCameraObj != null && blurSurface != null) {
			
			blurSurface.renderer.enabled = true;
			blurSurface.renderer.material.mainTexture = captureTexture;
			// Scales the surface to fill the blur camera's orthographic view. Example: size 5 and
			// aspect 1.6 give 16×10.
			blurSurface.transform.localScale = new Vector3(
				blurCameraObj.camera.orthographicSize * blurCameraObj.camera.aspect * 2f,
				blurCameraObj.camera.orthographicSize * 2f,
				1f);
			blurCameraObj.camera.targetTexture = blurredTexture;
			blurCameraObj.camera.Render();
			
			// ReadPixels reads from the active render texture, so the blurred target is made
			// active for the copy. The previous target is restored afterwards.
			RenderTexture prevRenderTexture = RenderTexture.active;
			RenderTexture.active = blurredTexture;
			savedBlurredTexture.ReadPixels(new Rect(0, 0,
				blurredTexture.width, blurredTexture.height), 0, 0);
			savedBlurredTexture.Apply();
			RenderTexture.active = prevRenderTexture;
		}
	}
	
	public Texture CaptureTexture {
		get {
			return savedBlurredTexture;
		}
	}
	
	/// <summary>
	/// Points the pause camera at the "Lower ground" centre, at the main camera's depth. The
	/// half-height is 10% larger than the frame and floored: a frame height of 11 gives 6.05,
	/// floored to 6. The aspect comes from the frame's x/y scale.
	/// </summary>
	private void CaptureMap() {
		GameObject mapFrame = GameObject.Find("Lower ground");
		
		if (pauseCam == null) {
			GameObject obj = new GameObject();
			pauseCam = obj.AddComponent<Camera>();
			DontDestroyOnLoad(obj);
		}
		
		Vector3 position = mapFrame.transform.position;
		position.z = Camera.main.transform.position.z;
		pauseCam.transform.position = position;
		pauseCam.enabled = false;
		pauseCam.orthographic = true;
		pauseCam.cullingMask = ~32;
		pauseCam.orthographicSize = Mathf.FloorToInt(
			1.1f * mapFrame.transform.localScale.y / 2);
		pauseCam.aspect = mapFrame.transform.localScale.x / mapFrame.transform.localScale.y;
		captureTexture = BuildRenderTexture(captureTexture,
			Mathf.FloorToInt(Camera.main.pixelWidth), Mathf.FloorToInt(Camera.main.pixelHeight),
			16, RenderTextureFormat.ARGB32);
		pauseCam.targetTexture = captureTexture;
		
		pauseCam.Render();
	}
	
	/// <summary>
	/// Orders buttons by GameObject name. SetupWorldSelectors relies on this order to carry each
	/// world's completion to the next button.
	/// </summary>
	private static int SortSelectWorldButtons(SelectWorldButton b1, SelectWorldButton b2) {
		return b1.name.CompareTo(b2.name);
	}
	
	/// <summary>
	/// Runs only in scenes whose name starts with "WorldSelect". Outside debug builds, a world is
	/// locked when the previous button's world is incomplete or the world is marked Locked. The
	/// first world in orderedWorlds is always open; any other open world also needs enough stars
	/// from its predecessor. Buttons with unknown ids are skipped without updating prevComplete.
	/// </summary>
	private void SetupWorldSelectors() {
		if (!Application.loadedLevelName.StartsWith("WorldSelect")) {
			return;
		}
		
		SelectWorldButton []buttons = FindObjectsOfType<SelectWorldButton>();
		
		System.Array.Sort(buttons, SortSelectWorldButtons);
		
		bool prevComplete = true;
		foreach (SelectWorldButton button in buttons) {
			if (!worlds.ContainsKey(button.worldId)) {
				continue;
			}
			// This local variable shadows the field of the same name; the field is not changed
			// here.
			World currentWorld = worlds[button.worldId];
			int currentIndex = orderedWorlds.IndexOf(currentWorld);
			
			TextMesh tm = button.transform.Find("WorldName").GetComponent<TextMesh>();
			tm.text = currentWorld.Name;
			
			tm = button.transform.Find("WorldStars").GetComponent<TextMesh>();
			tm.text = string.Format("{0} / {1}",
				currentWorld.CompletedLevelCount, currentWorld.LevelCount);
			
			bool complete = false;
			if (!Debug.isDebugBuild && (!prevComplete || currentWorld.Locked)) {
				button.transform.Find("WorldImage").gameObject.SetActive(false);
				button.transform.Find("WorldStars").gameObject.SetActive(false);
				button.isLocked = true;
				
				tm = button.transform.Find("WorldLockMessage").GetComponent<TextMesh>();
				tm.text = StringTools.SplitInLines(
					L10n.GetText(currentWorld.Locked ? "coming_soon" : "unlock_inapp"), 20);
			} else if (currentIndex > 0) {
				World prevWorld = orderedWorlds[currentIndex - 1];
				// Example: a world requiring 10 stars after a world with 7 gained shows a message
				// for 3 missing stars and stays unclickable.
				int missingStars = currentWorld.RequiredStarsCount - prevWorld.GainedStarCount;
				if (missingStars <= 0) {
					complete = true;
				} else {
					tm = button.transform.Find("WorldLockMessage").GetComponent<TextMesh>();
					tm.text = StringTools.SplitInLines(
						string.Format(L10n.GetText("unlock_stars", missingStars), missingStars), 32);
				}
			} else {
				complete = true;
			}
			
			button.canBeClicked = complete;
			if (complete) {
				button.transform.Find("WorldLock").gameObject.SetActive(false);
				button.transform.Find("WorldLockMessage").gameObject.SetActive(false);
			}
			// The next button is allowed only if this world's last level has at least one star.
			prevComplete = IsWorldComplete(button.worldId);
		}
	}
	
	/// <summary>
	/// Destroys the previous TextMesh notes, then adds one clickable line per level in the world's
	/// enumeration order. Rows are 0.9 units apart: index 1 sits at y 4.5 and index 3 at y 2.7.
	/// Locked levels are grey, and their button is disabled outside debug builds.
	/// </summary>
	public void SetupLevelSelectors(int worldId) {
		World world = worlds[worldId];
		Transform notesRoot = GameObject.Find("Notes").transform;
		TextMesh []meshes = notesRoot.GetComponentsInChildren<TextMesh>();
		
		foreach (TextMesh mesh in meshes) {
			Destroy(mesh.gameObject);
		}
		
		GameObject obj = new GameObject();
		Transform groupRoot = obj.transform;
		obj.transform.position = notesRoot.position;
		obj.transform.parent = notesRoot;
		obj.transform.localRotation = Quaternion.Euler(0f, 0f, 1.85f);

		int index = 1;
		foreach (KeyValuePair<string, Level> pair in world) {
			obj = new GameObject();
			obj.transform.parent = groupRoot;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localPosition = new Vector3(-5.5f, 5.4f - index * 0.9f, -1f);
			
			string name = string.Format(L10n.GetText("mission"), index);
			// Appends the level's gained stars out of three, for example "(2 / 3)".
			name += string.Format(" ({0} / 3)", pair.Value.GainedStarCount);
			TextMesh tm = obj.AddComponent<TextMesh>();
			tm.text = name;
			tm.color = pair.Value.Locked ? Color.gray : Color.black;
			tm.renderer.sortingLayerName = notesRoot.renderer.sortingLayerName;
			tm.font = Resources.Load<Font>("Chalkduster");
			tm.characterSize = 0.05f;
			tm.fontSize = 120;
			
			MeshRenderer renderer = obj.GetComponent<MeshRenderer>();
			renderer.material = tm.font.material;
			
			obj.AddComponent<BoxCollider>();
			LoadMissionButton button = obj.AddComponent<LoadMissionButton>();
			button.levelName = pair.Key;
			button.enabled = Debug.isDebugBuild || !pair.Value.Locked;
			
			index++;
		}
	}
	
	private void CleanupKeyboardNavMaps() {
	}

	/// <summary>
	/// Unpausing first means every new scene starts at normal time with the pause screen hidden.
	/// The "Loading" scene returns early, so it neither resets the HUD nor counts as the previous
	/// scene.
	/// </summary>
	private void OnLevelWasLoaded(int level) {
		// Rétablit le temps de jeu
		if (Paused) {
			TogglePause(true);
		}
		SoundManager.FilterMissingAudioSources();
		
		if (Application.loadedLevelName == "Loading") {
			return;
		}

		CleanupKeyboardNavMaps();
		
		if (Application.loadedLevelName != currentSceneName) {
			if (currentSceneName != null) {
				previousSceneName = currentSceneName;
			}
			currentSceneName = Application.loadedLevelName;
		}
		
		if (Application.loadedLevelName == "Options") {
			EndLevelDisableTexts();
		} else if (Application.loadedLevelName == "WorldSelect") {
			EndLevelDisableTexts();
			SetupWorldSelectors();
		} else if (Application.loadedLevelName == "LevelEndSuccess") {
		} else if (Application.loadedLevelName == "LevelEndFail") {
			EndLevelDisableTexts();
		} else if (Application.loadedLevelName != "Splash") {
			ResetLevel();
		}
		
		GoogleAnalytics.SetView(Application.loadedLevelName, true);
	}
	
	/// <summary>
	/// Ids with no matching world are ignored, and no scene is loaded for them.
	/// </summary>
	public void SelectWorld(int worldId) {
		if (worlds.ContainsKey(worldId)) {
			currentWorld = worlds[worldId];
			Application.LoadLevel("LevelSelect");
		}
	}
	
	/// <summary>
	/// Returns <c>true</c> if the last Level of the related World has gained at least one star.
	/// </summary>
	/// <param name="worldId">Unique identifier for a World.</param>
	/// <returns><c>true</c> if the related World complete; otherwise, <c>false</c>.</returns>
	public bool IsWorldComplete(int worldId) {
		// Only the world's last level, by index, is checked. The earlier levels do not affect the
		// result.
		if (worlds.ContainsKey(worldId)) {
			Level l = worlds[worldId].GetLevelByIndex(worlds[worldId].LevelCount - 1);
					return l.GainedStarCount > 0;
		}
		return false;
	}

	/// <summary>
	/// Returns id of the first unfinished Level in the given World.
	/// </summary>
	/// <param name="worldId">Unique identifier for a World.</param>
	/// <returns>Id of the first Level without any star; otherwise, <c>null</c>.</returns>
	public string GetWorldFirstUnfinishedLevel(int worldId) {
		// Returns the first level in index order that has no star. Returns null when every level
		// has a star or the world id is unknown.
		if (worlds.ContainsKey(worldId)) {
			for (int i = 0; i < worlds[worldId].LevelCount; i++) {
				Level l = worlds[worldId].GetLevelByIndex(i);
				if (l.GainedStarCount == 0) {
					return l.Id;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Searches every world, and the first world that has the id wins. Returns null when no world
	/// has it.
	/// </summary>
	private Level GetLevelById(string id) {
		foreach (KeyValuePair<int, World> pair in worlds) {
			World w = pair.Value;
			if (w.HasLevel(id)) {
				return w.GetLevelById(id);
			}
		}
		return null;
	}

	private bool HasLevel(string id) {
		foreach (KeyValuePair<int, World> pair in worlds) {
			World w = pair.Value;
			if (w.HasLevel(id)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gets the current Level's main objective status.
	/// </summary>
	/// <value>Objective status.</value>
	public EndLevelCases LevelMainObjectiveStatus {
		get {
			// currentLevel must be set. Update and the Push methods reach this only after a level
			// has loaded.
			return currentLevel.MainObjective.Status(this);
		}
	}

	/// <summary>
	/// Gets the current level's main objective.
	/// </summary>
	/// <value>Level's main objective.</value>
	public LevelObjective LevelMainObjective {
		get {
			return currentLevel.MainObjective;
		}
	}

	/// <summary>
	/// Clamped to 0 for display only. The stored score can be negative; for example, −250 is shown
	/// as 0.
	/// </summary>
	public int LevelScore {
		get {
			return Mathf.Max(0, levelScore);
		}
	}
	
	public string LevelScoreDetails {
		get {
			// Each penalty line passes the total, the unit rate and the count as format arguments
			// {0}, {1} and {2}. For example, 45 s at 10 per second passes 450, 10 and 45. Wave and
			// damage lines appear only when their count is above zero.
			string details = string.Format(L10n.GetText("total_points"), scoreBase) +"\n";
			details += string.Format("<color=\"#ff8080\">{0}</color>\n",
				string.Format(L10n.GetText("malus_seconds", Duration),
					Duration * malusPerSecond, malusPerSecond, Duration));
			
			if (Waves > 0) {
				details += string.Format("<color=\"#ff8080\">{0}</color>\n",
					string.Format(L10n.GetText("malus_sonar", Waves),
						Waves * malusPerWave, malusPerWave, Waves));
			}
			
			if (Damages > 0) {
				details += string.Format("<color=\"#ff8080\">{0}</color>\n",
					string.Format(L10n.GetText("malus_damages", Damages),
						Damages * malusPerDamagePoint, malusPerDamagePoint, Damages));
			} else if (Damages == 0) {
				details += string.Format("<color=\"#80ff80\">{0}</color>",
					string.Format(L10n.GetText("bonus_perfect"), bonusPerfect));
			}
			return details;
		}
	}
	
	public bool IsLevelBestScore {
		get {
			return isBestScore;
		}
	}
	
	public int BestLevelScore {
		get {
			return currentLevel == null ? 0 : currentLevel.BestScore;
		}
	}

	public LevelScoreTiers LevelScoreTiers {
		get {
			// When no level is loaded, it returns default tiers of 0, 5000 and 10000.
			return currentLevel == null ? new LevelScoreTiers(0, 5000, 10000)
				: currentLevel.ScoreTiers;
		}
	}

	public bool LevelHasCompletedObjective(int objectiveIndex) {
		return currentLevel == null ? false : currentLevel.GetObjectiveStar(objectiveIndex);
	}

	/// <summary>
	/// isNew is written only when the star was gained in this run. Otherwise the caller's value is
	/// left as it was.
	/// </summary>
	public bool LevelHasCompletedObjectiveInCurrentRun(int objectiveIndex,
		ref bool isNew) {
		
		if (currentLevel == null) {
			return false;
		}
		if (currentLevel.GetObjectiveStarForCurrentRun(objectiveIndex)) {
			isNew = currentLevel.IsObjectiveStarNew(objectiveIndex);
			return true;
		}
		return false;
	}

	public string LevelObjectiveMessage(int objectiveIndex) {
		// Returns the literal text "null" when no level is loaded.
		return currentLevel == null ? "null" : currentLevel.Objectives[objectiveIndex].GetMessage(this);
	}
	#endregion
	
	#region Private methods
	private void UpdateTexts() {
		// Reads the health gauge without a null check. Both the gauge and infosText are created in
		// the same ResetLevel.
		if (infosText != null) {
			infosText.text = string.Format("{0} / {1}",
				submarineHealthJauge.HealthPoints, submarineHealthJauge.MaxHealthPoints);
		}
	}
	
	private void UpdateDebugText() {
		// Each line shows a pool's allocated, available and total-allocated counts, in that order.
		if (Debug.isDebugBuild && debugText != null && debugText.enabled) {
			int allocated, available, total;
			
			GameObjectPool pool = GameObjectPool.GetInstance("SonarWave");
			allocated = pool.Allocated;
			available = pool.Available;
			total = pool.TotalAllocated;
			
			string str = string.Format("Pool<SonarWave>: {0} / {1} / {2}",
				allocated, available, total);
			
			pool = GameObjectPool.GetInstance("SonarWaveTrace");
			allocated = pool.Allocated;
			available = pool.Available;
			total = pool.TotalAllocated;
			str += string.Format("\nPool<SonarWaveTrace>: {0} / {1} / {2}",
				allocated, available, total);

			pool = GameObjectPool.GetInstance("SonarWavePulsedTrace");
			allocated = pool.Allocated;
			available = pool.Available;
			total = pool.TotalAllocated;
			str += string.Format("\nPool<SonarWavePulsedTrace>: {0} / {1} / {2}",
				allocated, available, total);
			
			SimpleObjectPool<Mesh> meshPool = SimpleObjectPool<Mesh>.GetInstance();
			allocated = meshPool.Allocated;
			available = meshPool.Available;
			total = meshPool.TotalAllocated;
			str += string.Format("\nPool<Mesh>: {0} / {1} / {2}",
				allocated, available, total);
			

			pool = GameObjectPool.GetInstance("MineCounter");
			allocated = pool.Allocated;
			available = pool.Available;
			total = pool.TotalAllocated;
			str += string.Format("\nPool<MineCounter>: {0} / {1} / {2}",
				allocated, available, total);

			pool = GameObjectPool.GetInstance("MineRing");
			allocated = pool.Allocated;
			available = pool.Available;
			total = pool.TotalAllocated;
			str += string.Format("\nPool<MineRing>: {0} / {1} / {2}",
				allocated, available, total);

			str += string.Format("\nScreen: {0}x{1}px - Ratio: {2}",
				Camera.main.pixelWidth, Camera.main.pixelHeight,
				ScreenTools.screenRatio);
			
			debugText.text = str;
		}
	}
	#endregion
	
	#region Notifications
	/// <summary>
	/// Indique que la mine spécifiée a été découverte
	/// </summary>
	/// <param name="mine">Mine découverte</param>
	public void MineFound(Mine mine) {
		GoogleAnalytics.SendEvent("game_event", "mine_defused");

		mine.Kill();
		if (minesJauge != null) {
			minesJauge.FoundMines++;
		}
		UpdateTexts();
		
		ShouldEndLevel(1f);
	}
	
	/// <summary>
	/// Indique au jeu qu'il doit traiter de count points d'attaque.
	/// </summary>
	/// <returns><c>true</c> if the damages were applied; otherwise, <c>false</c>.</returns>
	/// <param name="dg">Indicateur de dégât (mine...)</param>
	/// <param name="count">Count de points d'attaque générés</param>
	public bool PushDamages(DamageGenerator dg, int count, bool force = false) {
		if (dg is Mine && ((Mine) dg).isObjective) {
			GoogleAnalytics.SendEvent("game_event", "mine_exploded");

			explodedMines++;
		}

		SubmarineController submarine = FindObjectOfType<SubmarineController>();
		if (!force
			&& (Time.realtimeSinceStartup - lastDamageTime) < submarine.minDamageInterval) {
			
			return false;
		}
		lastDamageTime = Time.realtimeSinceStartup;

		if (submarineHealthJauge != null) {
			int oldHealth = submarineHealthJauge.HealthPoints;
			submarineHealthJauge.HealthPoints = Mathf.Max(
				submarineHealthJauge.HealthPoints - count, 0);
			
			// Only health actually lost is penalised. Example: health 2 and count 5 leave health
			// at 0 and subtract 2 × malusPerDamagePoint.
			int addedDamages = oldHealth - submarineHealthJauge.HealthPoints;
			
			GoogleAnalytics.SendEventWithNumericValue("game_event", "damage_received",
				"damage_count", addedDamages);
			
			levelScore -= malusPerDamagePoint * addedDamages;
		}
		UpdateTexts();
		
		ShouldEndLevel(3f);
		return true;
	}

	/// <summary>
	/// Gets the damages count.
	/// </summary>
	/// <value>The damages.</value>
	public int Damages {
		get {
			if (submarineHealthJauge == null) {
				return 0;
			}
			return submarineHealthJauge.MaxHealthPoints - submarineHealthJauge.HealthPoints;
		}
	}

	/// <summary>
	/// Gets the damages ratio.
	/// </summary>
	/// <value>The damage ratio.</value>
	public float DamageRatio {
		get {
			if (submarineHealthJauge == null) {
				return 0;
			}
			// Example: a maximum of 5 and current health of 3 give 0.4.
			return Damages / (float)submarineHealthJauge.MaxHealthPoints;
		}
	}

	/// <summary>
	/// Gets the total mines count.
	/// </summary>
	/// <value>The mines count.</value>
	public int TotalMines {
		get {
			return minesJauge.TotalMines;
		}
	}
	/// <summary>
	/// Gets the explored mines count.
	/// </summary>
	/// <value>The explored mines count.</value>
	public int FoundMines {
		get {
			return minesJauge.FoundMines;
		}
	}
	/// <summary>
	/// Gets the exploded mines count.
	/// </summary>
	/// <value>The exploded mines count.</value>
	public int ExplodedMines {
		get {
			return explodedMines;
		}
	}
	/// <summary>
	/// Gets the remaining mines count
	/// </summary>
	/// <value>The remaining mines count.</value>
	public int RemainingMines {
		// Example: 6 objective mines, 3 found and 1 exploded leave 2. Only objective mines are
		// counted in explodedMines.
		get {
			return minesJauge.TotalMines - (minesJauge.FoundMines + explodedMines);
		}
	}
	
	/// <summary>
	/// Indique au jeu qu'une vague sonar a été lancé
	/// </summary>
	public void PushWave() {
		this.waveCount++;
		this.levelScore -= this.malusPerWave;
		
		ShouldEndLevel(3f);
	}

	/// <summary>
	/// Gets the waves pushed count.
	/// </summary>
	/// <value>The waves pushed count.</value>
	public int Waves {
		get {
			return waveCount;
		}
	}
	
	/// <summary>
	/// Gets the game duration (in seconds).
	/// </summary>
	/// <value>The game duration (in seconds).</value>
	public int Duration {
		// Returns whole seconds, truncated. Example: a start at 12.4 and an end at 57.9 give 45.
		// Before the end it measures up to the current Time.time.
		get {
			if (levelEndAt == 0) {
				return (int) (Time.time - levelStartAt);
			}
			return (int) (levelEndAt - levelStartAt);
		}
	}
	
	/// <summary>
	/// Push a check point.
	/// </summary>
	/// <param name="name">Checkpoint name</param>
	public void PushCheckPoint(string name, float endDelaySeconds = 2) {
		// Repeated names are all kept. The call is ignored before the first level has loaded.
		if (checkPoints != null) {
			checkPoints.Add(name);
			
			ShouldEndLevel(endDelaySeconds);
		}
	}

	/// <summary>
	/// Gets the checkpoints.
	/// </summary>
	/// <value>The check points.</value>
	public string[] CheckPoints {
		get {
			// Returns a copy, so callers cannot change the stored list. Returns an empty array
			// before any level has loaded.
			return checkPoints != null ? checkPoints.ToArray() : new string[0]; 
		}
	}
	#endregion
}
