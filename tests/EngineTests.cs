using System.IO;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Localization;
using UnityEngine;
using Xunit;

// The engine stand-in running the game's own classes as Unity would.
public class EngineTests : GameTest {
	[Fact]
	public void SubmarineDrivenByItsBarMovesAndTurnsAndStopsWhilePaused() {
		Boot("M1T1");
		GameObject forward = Place("Forward", typeof(BoxCollider2D), typeof(AbstractButton));
		forward.transform.position = new Vector3(-300f, -300f, 0f);
		forward.transform.localScale = new Vector3(50f, 50f, 1f);
		forward.SetActive(true);
		GameObject bar = Place("Bar", typeof(TwoButtonControlBar));
		bar.GetComponent<TwoButtonControlBar>().forwardButton = forward.GetComponent<AbstractButton>();
		bar.SetActive(true);
		GameObject sub = Place("Submarine", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SubmarineController));
		new GameObject("Destroyed").transform.parent = sub.transform;
		new GameObject("Damaged").transform.parent = sub.transform;
		sub.GetComponent<CircleCollider2D>().radius = 50f;
		SubmarineController controller = sub.GetComponent<SubmarineController>();
		controller.movementSpeed = 10f;
		controller.propulsionBar = controller.directionBar = bar.GetComponent<TwoButtonControlBar>();
		sub.SetActive(true);
		Frames(1);

		Vector2 down = Camera.main.WorldToScreenPoint(forward.transform.position);
		Input.SetTouches(new Touch { fingerId = 1, position = down, phase = TouchPhase.Began });
		Frames(60);
		Assert.True(sub.transform.position.x > 1f);
		Assert.NotEqual(0f, sub.transform.eulerAngles.z);

		GameManager.TogglePause();
		Vector3 frozen = sub.transform.position;
		Frames(30);
		Assert.Equal(frozen, sub.transform.position);
	}

	[Fact]
	public void MineDetectorTracksAnObjectiveMineWithinItsRadius() {
		GameObject detector = Place("MineDetector", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(MineDetector));
		detector.GetComponent<CircleCollider2D>().isTrigger = true;
		detector.GetComponent<CircleCollider2D>().radius = 3f;
		detector.SetActive(true);
		GameObject mine = Place("Mine", typeof(Mine));
		mine.transform.position = new Vector3(10f, 0f, 0f);
		mine.SetActive(true);
		MineDetector mines = detector.GetComponent<MineDetector>();
		Frames(5);
		Assert.False(mines.HasNearMines());

		mine.transform.position = new Vector3(2f, 0f, 0f);
		Frames(5);
		Assert.True(mines.HasNearMines());

		mine.transform.position = new Vector3(10f, 0f, 0f);
		Frames(5);
		Assert.False(mines.HasNearMines());
	}

	[Fact]
	public void SonarWaveRayHitsAHiddenEmitterWhichEchoesBack() {
		Boot("M1T1");
		GameObject rock = Place("Rock", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(SonarEmitter));
		rock.transform.position = new Vector3(300f, 0f, 0f);
		rock.GetComponent<CircleCollider2D>().radius = 20f;
		rock.layer = 9;
		rock.SetActive(true);
		GameObject sub = Place("Sonar", typeof(SonarEmitter));
		SonarEmitter sonar = sub.GetComponent<SonarEmitter>();
		sonar.hiddenAtStart = false;
		sonar.angleRange = new AngleRange(0, 359);
		sonar.waveColliderLayers = 1 << 9;
		sonar.waveMaxDistance = 1000f;
		sonar.waveSpeed = 1f;
		sub.SetActive(true);
		SonarEmitter hidden = rock.GetComponent<SonarEmitter>();

		sonar.SendWave();
		Frames(30);
		SonarWave echo = System.Array.Find(Object.FindObjectsOfType<SonarWave>(), w => w.isEcho);
		Assert.Same(hidden, echo.Emitter);
		Assert.InRange(echo.transform.position.x, 279f, 282f);
	}

	[Fact]
	public void LoadLevelKeepsOnlyWhatIsKeptAndGameManagerSwitchesItsHud() {
		GameManager game = Boot("M1T1");
		EngineHost.PlaceScene = scene => MainCamera();
		GameObject sceneObject = new GameObject("Rock");
		Frames(2);
		GameObject pause = GameObject.Find("PauseButton");
		Assert.True(pause.activeSelf);

		Application.LoadLevel("WorldSelect");
		Frames(1);
		Assert.True(sceneObject == null);
		Assert.True(game != null);
		Assert.Equal("M1T1", GameManager.PreviousScene);
		Assert.False(pause.activeSelf);
	}

	[Fact]
	public void PlayerPrefsSavedAreReadBackByANewStart() {
		EngineHost.PrefsPath = Path.GetTempFileName();
		L10n.Language = "fr";
		PlayerPrefs.Save();

		EngineHost.Reset();
		Assert.Equal("fr", L10n.Language);
		File.Delete(EngineHost.PrefsPath);
	}
}
