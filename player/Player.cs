// The start: a short console program that does the Unity player's part for the game under the engine
// stand-in. It places the first scene's GameManager object (on the main camera) and, whenever the
// Loading scene loads, the library's LoadingManager; loads the scene named on its command line through
// that LoadingManager; steps frames; reads commands from standard input and prints what the screen
// shows (active GUIText and TextMesh texts) and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Boomlagoon.JSON;
using MiteRa.CommonTools;
using UnityEngine;

public static class Player {
	private static readonly string[] fixedScenes = {
		"Presplash", "Splash", "Loading", "WorldSelect", "LevelSelect", "Options", "CaptureScene", "LevelEndSuccess", "LevelEndFail"
	};
	private const string Usage = "commands: tap X Y | N (frames to run) | load SCENE | quit";
	private static int logShown;

	public static int Main(string[] args) {
		EngineHost.ResourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		EngineHost.PrefsPath = args.Length > 1 ? args[1] : "prefs.json";
		EngineHost.EchoLog = false;
		EngineHost.Scenes.AddRange(fixedScenes);
		JSONObject config = JSONObject.Parse(StringTools.CleanupJSONComments(File.ReadAllText(Path.Combine(EngineHost.ResourcesPath, "levels.json"))));
		foreach (JSONValue level in config.GetArray("levels")) {
			EngineHost.Scenes.Add(level.Obj.GetString("id"));
		}
		EngineHost.PlaceScene = PlaceScene;
		EngineHost.Reset();

		EngineHost.StartScene(fixedScenes[0]);
		GameObject first = new GameObject("Main Camera");
		first.tag = "MainCamera";
		first.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera = first.AddComponent<Camera>();
		camera.orthographic = true;
		first.AddComponent<GameManager>();
		Load(args.Length > 0 ? args[0] : "Splash");

		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int number;
			float x, y;
			if (words.Length == 1 && words[0] == "quit") {
				Application.Quit();
				return 0;
			} else if (words.Length == 3 && words[0] == "tap" && float.TryParse(words[1], out x) && float.TryParse(words[2], out y)) {
				Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = TouchPhase.Began });
				EngineHost.Frames(1);
				Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = TouchPhase.Ended });
				EngineHost.Frames(1);
			} else if (words.Length == 1 && int.TryParse(words[0], out number) && number >= 0) {
				EngineHost.Frames(number);
			} else if (words.Length == 2 && words[0] == "load") {
				Load(words[1]);
				continue;
			} else {
				Console.WriteLine(Usage);
				continue;
			}
			Show();
		}
		Application.Quit();
		return 0;
	}

	// Loads a scene through the game's Loading scene and runs until it is there.
	private static void Load(string scene) {
		MiteRa.CommonTools.SceneTools.LoadingManager.SceneToLoad = scene;
		for (int i = 0; i < 600 && Application.loadedLevelName != scene; i++) {
			EngineHost.Frames(1);
		}
		EngineHost.Frames(2);
		Show();
	}

	private static void PlaceScene(string scene) {
		if (scene == "Loading") {
			GameObject go = new GameObject("LoadingManager");
			go.SetActive(false);
			MiteRa.CommonTools.SceneTools.LoadingManager manager = go.AddComponent<MiteRa.CommonTools.SceneTools.LoadingManager>();
			typeof(MiteRa.CommonTools.SceneTools.LoadingManager).GetField("loadingBarMaterial", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(manager, new Material(Shader.Find("Unlit/Texture")));
			go.SetActive(true);
		}
	}

	private static void Show() {
		Console.WriteLine("== scene " + Application.loadedLevelName + ", frame " + Time.frameCount);
		foreach (GUIText text in UnityEngine.Object.FindObjectsOfType<GUIText>()) {
			if (text.enabled && !string.IsNullOrEmpty(text.text)) {
				Vector3 p = text.transform.position;
				Console.WriteLine(string.Format("GUIText \"{0}\" at ({1:0}, {2:0})", text.text,
					p.x * Screen.width + text.pixelOffset.x, p.y * Screen.height + text.pixelOffset.y));
			}
		}
		foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>()) {
			if (!string.IsNullOrEmpty(text.text)) {
				Vector3 p = text.transform.position;
				Console.WriteLine(string.Format("TextMesh \"{0}\" at ({1:0.##}, {2:0.##})", text.text, p.x, p.y));
			}
		}
		for (; logShown < EngineHost.Log.Count; logShown++) {
			Console.WriteLine("log: " + EngineHost.Log[logShown]);
		}
	}
}
