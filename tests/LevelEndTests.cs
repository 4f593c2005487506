/*
 * Exercises level ends through the engine host: each test sets a PlaceScene callback that builds a
 * level's objects (check points, emitters, mines, the success screen) when that scene loads. It
 * then starts at Presplash with Begin, loads a level and advances frames. Game events (waves,
 * damage, check points, found mines) are pushed to GameManager, and the tests assert its objective
 * status, score, score details, the JSON saved in PlayerPrefs and what the success screen shows.
 * The fields screen and rock are set by the callback each time their scene loads, so they always
 * refer to the latest loaded copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Boomlagoon.JSON;
using MiteRa.CommonTools.Controllers;
using UnityEngine;
using Xunit;
using static GameFlowTests;
using Object = UnityEngine.Object;

// Jobs 12 (objectives and level end) and 13 (success screen), the score, the saved progress and
// the objectives' rules.
public class LevelEndTests : GameTest {
	/// <summary>
	/// Places a trigger check point on the x axis with radius 30, so a submarine moved exactly onto
	/// x overlaps it while one at a neighbouring point 200 away does not; it is activated only
	/// after it is configured.
	/// </summary>
	private static void CheckPointAt(string name, float x) {
		GameObject go = Place(name, typeof(SpriteRenderer), typeof(CheckPoint));
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 30f;
		go.transform.position = new Vector3(x, 0f, 0f);
		go.SetActive(true);
	}

	/// <summary>
	/// A hidden emitter is what the M2L1 main objective waits for; the objectives test shows that a
	/// visible one is not counted.
	/// </summary>
	private static SonarEmitter Emitter(bool hidden) {
		GameObject go = Place("Rock", typeof(SpriteRenderer), typeof(SonarEmitter));
		go.GetComponent<SonarEmitter>().hiddenAtStart = hidden;
		go.SetActive(true);
		return go.GetComponent<SonarEmitter>();
	}

	/// <summary>
	/// Only mines with isObjective set are counted: the objectives test places four, one not an
	/// objective, and expects TotalMines to be 3.
	/// </summary>
	private static Mine ObjectiveMine(bool objective = true) {
		GameObject go = Place("Mine", typeof(Mine));
		go.GetComponent<Mine>().isObjective = objective;
		go.SetActive(true);
		return go.GetComponent<Mine>();
	}

	private static TextMesh Label(string name) {
		return new GameObject(name).AddComponent<TextMesh>();
	}

	// What LevelEndSuccess holds: the capture (a tap on it skips the animation), the labels, three
	// pairs of gears with their particles and labels, and the Continue and Restart buttons.
	private static LevelEndSuccessManager SuccessScene() {
		// The capture has a collider and a button, so a tap on it can reach the success screen;
		// its renderer is the screen's texture receiver.
		GameObject capture = Place("Capture", typeof(MeshRenderer), typeof(BoxCollider2D), typeof(AbstractButton));
		capture.SetActive(true);
		GameObject go = Place("LevelEndSuccess", typeof(LevelEndSuccessManager));
		LevelEndSuccessManager screen = go.GetComponent<LevelEndSuccessManager>();
		screen.textureReceiver = capture.renderer;
		screen.background = new GameObject("Paper").transform;
		screen.missionLabel = Label("Mission");
		screen.scoreLabel = Label("Score");
		screen.scoreDetailsLabel = Label("Details");
		screen.bestScoreLabel = Label("Best");
		// Six gears form three pairs, one pair per objective: in the Job 13 test the pattern
		// false,true,false,true,true,false means the second gear of a pair shows for a won
		// objective and the first for one not won.
		screen.gears = Enumerable.Range(0, 6).Select(i => new GameObject("Gear" + i).transform).ToList();
		screen.gearParticles = Enumerable.Range(0, 3).Select(i => new GameObject("Particles" + i).AddComponent<ParticleSystem>()).ToList();
		// The particles start off; the screen turns on those of newly won objectives, and a skip
		// leaves them all off.
		screen.gearParticles.ForEach(p => p.gameObject.SetActive(false));
		screen.gearLabels = Enumerable.Range(0, 3).Select(i => Label("Objective" + i)).ToList();
		// Tests tap these by index: 0 is Continue, 1 is Restart.
		screen.buttons = new List<AbstractButton> {
			Button<ContinueButton>("Continue", -100f, -300f, b => b.priority = 1),
			Button<RestartLevelButton>("Restart", 100f, -300f, b => b.priority = 1)
		};
		go.SetActive(true);
		return screen;
	}

	private LevelEndSuccessManager screen;
	private SonarEmitter rock;

	// M2L1 (its main objective: the hidden rock; its map frame for the pause screen) started from the
	// first scene, with a success scene.
	private GameManager PlayM2L1() {
		EngineHost.PlaceScene = scene => {
			Common(scene);
			if (scene == "M2L1") {
				rock = Emitter(true);
				new GameObject("Lower ground").transform.localScale = new Vector3(20f, 10f, 1f);
			} else if (scene == "LevelEndSuccess") {
				screen = SuccessScene();
			}
		};
		GameManager game = Begin("Presplash");
		Application.LoadLevel("M2L1");
		// Ninety frames pass before events are pushed, so the level is running by then.
		Frames(90);
		return game;
	}

	/// <summary>
	/// The saved value is a JSON object keyed by level name: an array, such as the stars per
	/// objective, becomes "1,1,1", and a number, such as a best score, becomes "1190".
	/// </summary>
	private static string Saved(string key, string level) {
		JSONValue value = JSONObject.Parse(PlayerPrefs.GetString(key)).GetValue(level);
		return value.Type == JSONValueType.Array ? string.Join(",", value.Array.Select(v => v.Number)) : value.Number.ToString();
	}

	[Fact]
	public void Job12_CheckPointsReachedInOrderEndM1T1WithItsStarsSavedAndChainToM1T2() {
		EngineHost.PlaceScene = scene => {
			Common(scene);
			if (scene == "M1T1") {
				CheckPointAt("CP1", 200f);
				CheckPointAt("CP2", 400f);
			}
		};
		GameManager game = Begin("Presplash");
		Application.LoadLevel("M1T1");
		Frames(1);
		// The submarine starts at the origin, outside both check points, and only later is moved
		// onto CP1 and then CP2.
		GameObject sub = Submarine(Vector3.zero);
		sub.SetActive(true);
		Frames(30);
		sub.transform.position = new Vector3(200f, 0f, 0f);
		Frames(5);
		Assert.Equal(new[] { "CP1" }, game.CheckPoints);
		Assert.Equal(EndLevelCases.Live, game.LevelMainObjectiveStatus);

		sub.transform.position = new Vector3(400f, 0f, 0f);
		Frames(5);
		Assert.Equal(EndLevelCases.Completed, game.LevelMainObjectiveStatus);
		// Once the main objective is completed the pause button is gone, yet the level stays
		// loaded for 100 more frames before moving on.
		Assert.Null(GameObject.Find("PauseButton"));
		Frames(100);
		Assert.Equal("M1T1", Application.loadedLevelName);
		// World 1 is not complete yet: the win goes straight on to onWin.
		FramesUntil("M1T2");
		Assert.Equal("1,1,1", Saved("LevelStars", "M1T1"));
		Assert.Equal("0,0,0", Saved("LevelStars", "M1T2"));
		// 1190 is 1000 plus the 200 bonus, less 10 of time charge.
		Assert.Equal("1190", Saved("LevelBestScores", "M1T1"));
		AssertNoException();
	}

	[Fact]
	public void Job13_SuccessScreenCountsTheScoreUpShowsTheObjectivesAndContinuesToOnWin() {
		GameManager game = PlayM2L1();
		for (int i = 0; i < 3; i++) {
			game.PushWave();
		}
		rock.Found = true;
		Frames(2);
		Assert.Equal("LevelEndSuccess", Application.loadedLevelName);
		int score = game.LevelScore;
		// 1000 to start, 5 for time, 30 for three waves at 10 each, then the 200 bonus: 1165.
		Assert.Equal(1000 - 5 - 30 + 200, score);
		Assert.Equal("World 2 - Mission 1", screen.missionLabel.text);

		// The sequence counts DisplayedScore up and shows the buttons at its end.
		Frames(60);
		// Sixty frames in, the count is strictly between 0 and the final score, and the buttons
		// stay hidden until it ends.
		Assert.InRange(screen.DisplayedScore, 1, score - 1);
		Assert.Equal(screen.DisplayedScore.ToString(), screen.scoreLabel.text);
		Assert.All(screen.buttons, b => Assert.False(b.gameObject.activeSelf));
		Frames(100);
		Assert.Equal(score.ToString(), screen.scoreLabel.text);
		Assert.All(screen.buttons, b => Assert.True(b.gameObject.activeSelf));
		Assert.Equal(game.LevelScoreDetails, screen.scoreDetailsLabel.text);
		Assert.Equal("New best score!", screen.bestScoreLabel.text);
		// Objectives 0 and 1 are won (new stars), 2 (at most 2 waves) is not.
		Assert.Equal(new[] { false, true, false, true, true, false }, screen.gears.Select(g => g.gameObject.activeSelf));
		Assert.Equal(new[] { true, true, false }, screen.gearParticles.Select(p => p.gameObject.activeSelf));
		Assert.Contains("New!", screen.gearLabels[0].text);
		Assert.Equal("Use the sonar\nsparingly", screen.gearLabels[2].text);

		// Continue leads to M2L2, the level after M2L1.
		TapOn(screen.buttons[0]);
		FramesUntil("M2L2");
		AssertNoException();
	}

	[Fact]
	public void ATapOnTheCaptureSkipsTheCountAndRestartReplaysTheLevelAgainstItsBestScore() {
		GameManager game = PlayM2L1();
		rock.Found = true;
		Frames(2);
		int best = game.LevelScore;
		Frames(30);
		// The tap at (512, 600) falls on the capture, which ends the count at once: full score,
		// buttons shown, no particles.
		Tap(new Vector2(512f, 600f));
		Assert.Equal(best, screen.DisplayedScore);
		Assert.All(screen.buttons, b => Assert.True(b.gameObject.activeSelf));
		Assert.All(screen.gearParticles, p => Assert.False(p.gameObject.activeSelf));
		Assert.Equal("New best score!", screen.bestScoreLabel.text);

		TapOn(screen.buttons[1]);
		FramesUntil("M2L1");
		// Waiting 150 frames before finding the rock costs one more time charge, so the replay
		// scores best - 5 and does not beat the best.
		Frames(150);
		rock.Found = true;
		FramesUntil("LevelEndSuccess");
		Assert.Equal(best - 5, game.LevelScore);
		Frames(160);
		Assert.Equal("Best score: " + best, screen.bestScoreLabel.text);
		// The stars were already saved by the first win, so the objective label no longer says
		// "New!".
		Assert.DoesNotContain("New!", screen.gearLabels[0].text);
		AssertNoException();
	}

	[Fact]
	public void RetryAndExitFromThePauseScreenLeaveAnUndiscoveredLevelUnfinished() {
		PlayM2L1();
		// The pause button's screen centre is reused for the second pause after the reload.
		Vector2 pause = GameObject.Find("PauseButton").GetComponent<GUITexture>().GetScreenRect().center;
		Tap(pause);
		Frames(1);
		Tap(Object.FindObjectOfType<RestartLevelButton>().GetComponent<GUITexture>().GetScreenRect().center);
		// Restart goes through the Loading scene before M2L1 comes back.
		Assert.Equal("Loading", Application.loadedLevelName);
		FramesUntil("M2L1");
		Tap(pause);
		Frames(1);
		Tap(Object.FindObjectsOfType<LoadLevelButton>().Single(b => b.levelName == "WorldSelect").GetComponent<GUITexture>().GetScreenRect().center);
		FramesUntil("WorldSelect");
		// Leaving without finishing saves neither stars nor best score.
		Assert.False(PlayerPrefs.HasKey("LevelStars") || PlayerPrefs.HasKey("LevelBestScores"));
		AssertNoException();
	}

	[Fact]
	public void ScoreChargesTimeWavesAndDamageAddsThePerfectBonusAndOnlyAHigherScoreIsBest() {
		EngineHost.PlaceScene = Common;
		GameManager game = Begin("Presplash");
		string[] points = { "Gate", "Wreck", "Cave" };
		Application.LoadLevel("M2L2");
		Frames(90);
		game.PushWave();
		game.PushWave();
		game.PushDamages(null, 3, true);
		Array.ForEach(points, p => game.PushCheckPoint(p, 0f));
		// 1000 - 5 - 20 - 30 = 945, with no bonus since waves and damage were taken.
		Assert.Equal(1000 - 5 - 2 * 10 - 3 * 10, game.LevelScore);
		Assert.True(game.IsLevelBestScore);
		Assert.Equal("Total: 1000 points\n<color=\"#ff8080\">Time: -5 (5 x 1 second)</color>\n"
			+ "<color=\"#ff8080\">Sonar: -20 (10 x 2 waves)</color>\n<color=\"#ff8080\">Damage: -30 (10 x 3 points)</color>\n",
			game.LevelScoreDetails);

		// First replay: 1195 beats 945 and is a new best. Second: 1195 only equals the best, so it
		// is not a new best and the best stays 1195.
		foreach (bool newBest in new[] { true, false }) {
			Frames(1);
			Application.LoadLevel("M2L2");
			Frames(90);
			Array.ForEach(points, p => game.PushCheckPoint(p, 0f));
			Assert.Equal(1000 - 5 + 200, game.LevelScore);
			Assert.Equal(newBest, game.IsLevelBestScore);
			Assert.Equal(1195, game.BestLevelScore);
		}
		Assert.EndsWith("<color=\"#80ff80\">Perfect: +200</color>", game.LevelScoreDetails);
		AssertNoException();
	}

	[Fact]
	public void StarsAndBestScoreSavedByEndLevelAreRestoredByTheNextStart() {
		// A temporary prefs file lets the saved progress outlive EngineHost.Reset below.
		EngineHost.PrefsPath = Path.GetTempFileName();
		EngineHost.PlaceScene = scene => {
			Common(scene);
			if (scene == "M1T2") {
				ObjectiveMine();
			}
		};
		GameManager game = Begin("Presplash");
		Application.LoadLevel("M1T2");
		Frames(30);
		// Six waves cost 60 points and exceed the wave limit of objective 2.
		for (int i = 0; i < 6; i++) {
			game.PushWave();
		}
		game.MineFound(Object.FindObjectOfType<Mine>());
		FramesUntil("M1T3");

		// A new start: the engine and the game's static state as a new process has them.
		EngineHost.Reset();
		// Clears static state through GameTest's private ResetStatics for the game's assembly, as
		// a new process would find it.
		typeof(GameTest).GetMethod("ResetStatics", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { typeof(GameManager).Assembly });
		game = Begin("M1T2");
		// The file is deleted only after Begin has read the prefs back.
		File.Delete(EngineHost.PrefsPath);
		// 1000 - 60 - 5 + 200 = 1135.
		Assert.Equal(1000 - 60 - 5 + 200, game.BestLevelScore);
		Assert.True(game.LevelHasCompletedObjective(0));
		Assert.True(game.LevelHasCompletedObjective(1));
		Assert.False(game.LevelHasCompletedObjective(2));
		AssertNoException();
	}

	private static LevelObjective Objective(string json) {
		// The parser reads objects, so the objective is wrapped under key "o" and taken back out.
		return LevelObjective.CreateFromJSONValue(JSONObject.Parse("{\"o\": " + json + "}").GetValue("o"));
	}

	[Fact]
	public void ObjectivesJudgeMinesWithExplosionsMaximaAndTheHiddenEmittersOfTheLevel() {
		SonarEmitter rock = null;
		Mine[] mines = null;
		EngineHost.PlaceScene = scene => {
			Common(scene);
			if (scene == "M2L1") {
				rock = Emitter(true);
				Emitter(false);
				mines = new[] { ObjectiveMine(), ObjectiveMine(), ObjectiveMine(), ObjectiveMine(false) };
			}
		};
		GameManager game = Begin("Presplash");
		Application.LoadLevel("M2L1");
		Frames(1);
		LevelObjective captured = Objective("{\"type\": \"all_mines\", \"captured\": true}"),
			loose = Objective("{\"type\": \"all_mines\", \"captured\": false}"),
			damages = Objective("{\"type\": \"max\", \"on\": \"Damages\", \"value\": 1}"),
			waves = Objective("{\"type\": \"max\", \"on\": \"Waves\", \"value\": 2}");
		Assert.Equal(3, game.TotalMines);
		Assert.Equal(EndLevelCases.Live, captured.Status(game));

		// Mine 0 is captured and mine 1 explodes, leaving mine 2: captured fails at the first
		// explosion, loose stays Live until every mine is handled.
		game.MineFound(mines[0]);
		game.PushDamages(mines[1], 1, true);
		Assert.Equal(1, game.RemainingMines);
		Assert.Equal(EndLevelCases.Failed, captured.Status(game));
		Assert.Equal(EndLevelCases.Live, loose.Status(game));
		// One damage point meets the limit of 1, so the objective is completed; the second point
		// below brings it to 2 and fails it.
		Assert.Equal(EndLevelCases.Completed, damages.Status(game));
		game.MineFound(mines[2]);
		Assert.Equal(EndLevelCases.Completed, loose.Status(game));
		Assert.Equal(EndLevelCases.Failed, captured.Status(game));
		game.PushDamages(null, 1, true);
		Assert.Equal(EndLevelCases.Failed, damages.Status(game));

		game.PushWave();
		game.PushWave();
		// Two waves meet the limit of 2; a third fails it.
		Assert.Equal(EndLevelCases.Completed, waves.Status(game));
		game.PushWave();
		Assert.Equal(EndLevelCases.Failed, waves.Status(game));

		// env_discovered waits for the hidden emitters only.
		Assert.Equal(EndLevelCases.Live, game.LevelMainObjectiveStatus);
		rock.Found = true;
		Assert.Equal(EndLevelCases.Completed, game.LevelMainObjectiveStatus);
		AssertNoException();
	}

	[Fact]
	public void CheckPointsTooEarlyFailTheLevelUnorderedOnesCompleteInAnyOrderAndNoHealthLeftFails() {
		EngineHost.PlaceScene = Common;
		GameManager game = Begin("Presplash");
		Application.LoadLevel("M1T1");
		Frames(1);
		// CP2 before CP1 in M1T1 fails the level at once.
		game.PushCheckPoint("CP2");
		Assert.Equal(EndLevelCases.Failed, game.LevelMainObjectiveStatus);
		FramesUntil("LevelEndFail");

		Application.LoadLevel("M2L2");
		Frames(1);
		// In M2L2 the order is free and "Elsewhere", not one of its points, changes nothing; only
		// the last of Gate, Wreck and Cave completes.
		foreach (string point in new[] { "Cave", "Elsewhere", "Gate" }) {
			game.PushCheckPoint(point);
			Assert.Equal(EndLevelCases.Live, game.LevelMainObjectiveStatus);
		}
		game.PushCheckPoint("Wreck");
		Assert.Equal(EndLevelCases.Completed, game.LevelMainObjectiveStatus);
		// The outcome is decided after the delay: health lost meanwhile fails the level.
		game.PushDamages(null, 10, true);
		FramesUntil("LevelEndFail");
		Assert.False(PlayerPrefs.HasKey("LevelStars"));
		AssertNoException();
	}
}
