/*
 * The tests build each level's objects by hand and wire their fields as a scene would. Place and
 * Circle create the objects, which stay inactive until SetActive, and Route connects an activator
 * to what it drives. They then play input through Input.SetTouches and Tap, and run time with
 * Frames at 60 frames a second. The assertions read GameManager's counters, transforms, rigidbody
 * velocities, component flags and the allocation counts of the named GameObjectPools. Level loads
 * a mission from WorldSelect through a PlaceScene callback. The other tests Boot straight into a
 * scene and place objects on top of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Controllers.Activators;
using MiteRa.CommonTools.Pools;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Jobs 6 to 11: what happens in a level, with the objects its scene would hold wired as the scene
// wires them (world units are screen pixels).
public class GameplayTests : GameTest {
	// Job 6: a CombinedControlBar under the camera drives a fixed-angle submarine, which the camera follows.
	[Fact]
	public void Job06_DraggingTheWheelSteersTowardTheFingerAtFullEngineAndTheCameraFollowsInsideItsLimits() {
		Boot("M1T1");
		Camera camera = Camera.main;
		// Extra component types are added to the submarine, here the AudioSource that its engine
		// sound plays through.
		GameObject sub = Submarine(Vector3.zero, typeof(AudioSource));
		SubmarineController controller = sub.GetComponent<SubmarineController>();
		controller.controllerMode = SubmarineController.ControllerMode.DirectionWheelWithFixedAngle;
		controller.movementSpeed = 300f;
		controller.angularSpeed = 90f;
		controller.engineAudioSource = sub.GetComponent<AudioSource>();
		controller.leftParticleSystem = new GameObject("LeftEngine").AddComponent<ParticleSystem>();
		controller.rightParticleSystem = new GameObject("RightEngine").AddComponent<ParticleSystem>();
		GameObject wheel = Place("Wheel", typeof(CombinedControlBar));
		// As a child of the camera, the wheel moves with the view; its local position is towards
		// the lower left of the screen.
		wheel.transform.parent = camera.transform;
		wheel.transform.localPosition = new Vector3(-350f, -230f, 10f);
		CombinedControlBar bar = wheel.GetComponent<CombinedControlBar>();
		bar.directionWheel = Child(wheel, "Direction").transform;
		bar.controlButton = Child(wheel, "Handle", typeof(CircleCollider2D), typeof(AbstractButton)).GetComponent<AbstractButton>();
		bar.controlButton.GetComponent<CircleCollider2D>().radius = 40f;
		bar.controlButton.draggable = true;
		// One bar drives both propulsion and direction.
		controller.propulsionBar = controller.directionBar = bar;
		sub.SetActive(true);
		wheel.SetActive(true);
		Follow(sub, new Vector2(1024f, 4000f));
		Frames(1);

		// The handle is dragged up and to the right, beyond the wheel's radius.
		Vector2 grip = OnScreen(bar.controlButton);
		Input.SetTouches(new Touch { fingerId = 1, position = grip, phase = TouchPhase.Began });
		Frames(1);
		for (int i = 0; i < 2; i++) {
			Input.SetTouches(new Touch { fingerId = 1, position = grip + new Vector2(100f, 100f), phase = TouchPhase.Moved });
			Frames(1);
		}
		// Turning on the same way eases in fast: well on its way within half a second.
		Frames(30);
		// The finger offset of (100, 100) points at 45 degrees, which the later range of 20 to 60
		// brackets; after half a second the turn is already past 20.
		Assert.True(sub.transform.eulerAngles.z > 20f);
		Frames(90);
		Assert.InRange(sub.transform.eulerAngles.z, 20f, 60f);
		Assert.True(sub.transform.position.x > 100f && sub.transform.position.y > 100f);
		// Pitch 1 and the maximum emission rate on both engines show full engine.
		Assert.Equal(1f, controller.engineAudioSource.pitch, 3);
		Assert.Equal(controller.maxEngineEmissionRate, controller.leftParticleSystem.emissionRate);
		Assert.Equal(controller.maxEngineEmissionRate, controller.rightParticleSystem.emissionRate);
		// The limits are as wide as the view: the camera follows upward only.
		Assert.Equal(0f, camera.transform.position.x, 2);
		Assert.Equal(sub.transform.position.y, camera.transform.position.y, 2);
	}

	// Job 6's TwoButtonControlBar: holding its forward button drives and turns the submarine.
	[Fact]
	public void SubmarineDrivenByItsBarMovesAndTurns() {
		Boot("M1T1");
		// BoxCollider2D's default size of 1, scaled by 50, makes a 50 px button.
		GameObject forward = Place("Forward", typeof(BoxCollider2D), typeof(AbstractButton));
		forward.transform.position = new Vector3(-300f, -300f, 0f);
		forward.transform.localScale = new Vector3(50f, 50f, 1f);
		forward.SetActive(true);
		GameObject bar = Place("Bar", typeof(TwoButtonControlBar));
		bar.GetComponent<TwoButtonControlBar>().forwardButton = forward.GetComponent<AbstractButton>();
		bar.SetActive(true);
		GameObject sub = Submarine(Vector3.zero);
		SubmarineController controller = sub.GetComponent<SubmarineController>();
		controller.movementSpeed = 10f;
		controller.propulsionBar = controller.directionBar = bar.GetComponent<TwoButtonControlBar>();
		sub.SetActive(true);
		Frames(1);

		Vector2 down = Camera.main.WorldToScreenPoint(forward.transform.position);
		Input.SetTouches(new Touch { fingerId = 1, position = down, phase = TouchPhase.Began });
		// The touch is set once with phase Began and left in place over 60 frames, which is enough
		// to move and turn the submarine.
		Frames(60);
		Assert.True(sub.transform.position.x > 1f);
		Assert.NotEqual(0f, sub.transform.eulerAngles.z);
	}

	// Job 7: the sonar button's wave, the hidden rock's echo, the receiver, the trace and the fog.
	[Fact]
	public void Job07_TheSonarButtonsWaveEchoesOffAHiddenRockWhichTheSubmarineRevealsWithItsFog() {
		GameManager game = Boot("M1T1");
		FogOfWarManager fog = Fog();
		GameObject button = Place("SonarButton", typeof(BoxCollider2D), typeof(AbstractButton));
		button.transform.position = new Vector3(0f, -300f, 0f);
		button.transform.localScale = new Vector3(80f, 80f, 1f);
		button.SetActive(true);
		GameObject sub = SonarSubmarine(button.GetComponent<AbstractButton>());
		// The weed lies within reach of the submarine's surroundings; the rock, at 400 px, lies
		// outside, on layer 9, the only layer the sonar's waves hit.
		SonarEmitter weed = Hidden("Weed", new Vector3(-150f, 0f, 0f), 0);
		SonarEmitter rock = Hidden("Rock", new Vector3(400f, 0f, 0f), 9);
		Frames(2);
		// The WorldChecker finds what lies around the submarine, whose own place is cleared of fog.
		Assert.True(weed.Found);
		Assert.False(rock.Found);
		Assert.Equal(0f, rock.Alpha);
		Assert.Equal(0f, FogAlpha(fog, sub.transform.position));
		Assert.Equal(1f, FogAlpha(fog, rock.transform.position));

		Tap(OnScreen(button.transform));
		Assert.Equal(1, game.Waves);
		// One wave takes the score from 1000 to 990.
		Assert.Equal(990, game.LevelScore);
		// Exactly one pulsed trace is taken from its pool per wave.
		Assert.Equal(1, GameObjectPool.GetInstance("SonarWavePulsedTrace").Allocated);
		Frames(60);
		Assert.True(rock.Found);
		Assert.Equal(1f, rock.Alpha);
		// The receiver becomes active once the rock's echo has come back to the submarine's layer
		// 10.
		Assert.True(sub.GetComponent<SonarReceiver>().Active);
		Assert.True(GameObjectPool.GetInstance("SonarWaveTrace").Allocated > 0);
		Assert.Equal(0f, FogAlpha(fog, rock.transform.position));

		// Once faded, the traces are taken again from their pools for a nearer rock and a longer ping:
		// each is drawn at its new length.
		rock.transform.position = new Vector3(250f, 0f, 0f);
		sub.GetComponent<SonarEmitter>().waveMaxDistance = 1200f;
		// These 60 frames let the first traces fade and return to their pools before the second
		// ping.
		Frames(60);
		Tap(OnScreen(button.transform));
		Frames(30);
		// The first vertex is skipped because it is the centre; every other vertex must lie at the
		// new 1200 px reach.
		Assert.All(Object.FindObjectOfType<SonarWavePulsedTrace>().GetComponent<MeshFilter>().sharedMesh.vertices.Skip(1), v => Assert.Equal(1200f, v.magnitude, 1));
		SonarWaveTrace[] traces = Object.FindObjectsOfType<SonarWaveTrace>();
		Assert.NotEmpty(traces);
		// The range of 225 to 245 brackets 230 px, the gap between the submarine and the near edge
		// of the rock, which has a 20 px radius and is centred at x 250.
		Assert.All(traces, trace => Assert.InRange(trace.transform.localScale.x, 225f, 245f));

		// With no sonar button, its own button at the bottom centre sends a wave when tapped, not when tapped beside.
		SubmarineController controller = sub.GetComponent<SubmarineController>();
		controller.sonarButton = null;
		controller.sendButtonTexture = new Texture2D(300, 60);
		// A 300 px texture centred at the bottom of the 1024 px view spans x 362 to 662, so x 400
		// is on it and x 700 is beside it. This tap makes the third wave, after the two button
		// taps.
		Tap(new Vector2(400f, 50f));
		Assert.Equal(3, game.Waves);
		Tap(new Vector2(700f, 50f));
		Assert.Equal(3, game.Waves);

		// Arcs given below the axis as negative degrees are drawn; the fog's texel vectors copy as values and default to (0, 0).
		ArcPainter.DrawArc(Matrix4x4.identity, 10f, -90, -30, Color.white);
		IntVector2 texel = new IntVector2(1, 2), copy = texel;
		copy.Set(5, 5);
		// The copy was changed after it was made and the original is untouched, which shows that
		// the values were copied.
		Assert.Equal(new IntVector2(1, 2), texel);
		Assert.Equal(IntVector2.zero, new IntVector2());
	}

	// Job 8 (and job 5's count of objective mines and its gauge): capture near the detector, with and without the defuse button.
	[Fact]
	public void Job08_NearMinesAreCapturedPassivelyOrWhileTheDefuseButtonIsHeldAndFillTheGauge() {
		GameObject defuser = null;
		Mine passive = null, second = null;
		GameManager game = Level("M1T2", () => {
			passive = MineAt("Passive", new Vector3(100f, 0f, 0f), Mine.DefuseMode.Passive);
			MineAt("Active", new Vector3(-100f, 0f, 0f), Mine.DefuseMode.Active);
			second = MineAt("Second", new Vector3(600f, 0f, 0f), Mine.DefuseMode.Active);
			// The decoy is not an objective, so only three mines count and three gauge slots are
			// enabled.
			MineAt("Decoy", new Vector3(0f, 500f, 0f), Mine.DefuseMode.Passive).isObjective = false;
			defuser = Place("Defuse", typeof(BoxCollider2D), typeof(AbstractButton));
			defuser.transform.position = new Vector3(0f, -300f, 0f);
			defuser.transform.localScale = new Vector3(80f, 80f, 1f);
			defuser.SetActive(true);
			GameObject sub = Submarine(Vector3.zero);
			Detector(sub);
			sub.GetComponent<SubmarineController>().mineDefuser = defuser.GetComponent<AbstractButton>();
			sub.SetActive(true);
		});
		MineIndicator[] slots = Object.FindObjectOfType<MineJauge>().GetComponentsInChildren<MineIndicator>();
		// The names of the first three slots' sprites are joined, so a single string compare
		// checks the whole gauge.
		Func<string> sprites = () => string.Join(",", slots.Take(3).Select(slot => slot.GetComponent<SpriteRenderer>().sprite.name));
		Assert.Equal(3, game.TotalMines);
		Assert.Equal(3, slots.Count(indicator => indicator.enabled));
		Assert.Equal("jauge-mine-off,jauge-mine-off,jauge-mine-off", sprites());

		// While the passive mine is being captured its ring grows through its tween.
		Frames(30);
		// After 30 of the 60 frames of captureDuration, the ring is partway through its tween.
		Assert.InRange(Object.FindObjectOfType<MineRing>().phase, 0.01f, 0.99f);
		// The defuse button shows while the active mine at -100 px is inside the 150 px detector.
		Assert.True(defuser.activeSelf);
		Frames(45);
		Assert.Equal(1, game.FoundMines);
		// The finished ring has been returned to its pool.
		Assert.Equal(0, GameObjectPool.GetInstance("MineRing").Allocated);
		// The captured mine fades out through its emitter's Alpha, then is destroyed.
		Assert.InRange(passive.GetComponent<SonarEmitter>().Alpha, 0.01f, 0.99f);
		Frames(60);
		Assert.True(passive == null);
		Assert.Equal(1, game.FoundMines);

		Input.SetTouches(new Touch { fingerId = 1, position = OnScreen(defuser.transform), phase = TouchPhase.Began });
		Frames(70);
		Assert.Equal(2, game.FoundMines);
		// Once the active mine has been captured, no active mine is left in range, so the button
		// is hidden again.
		Assert.False(defuser.activeSelf);
		Assert.Equal("jauge-mine-on,jauge-mine-on,jauge-mine-off", sprites());

		// The finger lifts off the hidden button: the next active mine waits for the button to be held again.
		Input.SetTouches(new Touch { fingerId = 1, position = OnScreen(defuser.transform), phase = TouchPhase.Ended });
		second.transform.position = new Vector3(0f, 100f, 0f);
		Frames(70);
		Assert.True(defuser.activeSelf);
		Assert.Equal(2, game.FoundMines);
		// Capture resumes only with a new touch that begins on the shown button, here with finger
		// 2.
		Input.SetTouches(new Touch { fingerId = 2, position = OnScreen(defuser.transform), phase = TouchPhase.Began });
		Frames(70);
		Assert.Equal(3, game.FoundMines);
	}

	// Job 9: a collision with a damaging rock, then one that sinks the submarine.
	[Fact]
	public void Job09_HitsCostHealthAndScoreChangeTheLookShakeTheCameraAndZeroHealthFailsTheLevel() {
		GameManager game = Boot("M1T1");
		GameObject sub = Submarine(Vector3.zero);
		sub.SetActive(true);
		Follow(sub, new Vector2(10000f, 10000f));
		// Real time starts at 0 here, and so does the damage cooldown: the first second takes no hit.
		Frames(61);
		// With the rock's 50 px radius at 95 px, it overlaps the submarine. Six damage takes
		// health from 10 to 4, the fill to 0.4 and the score to 1000 - 6 * 10 = 940.
		Rock("Reef", new Vector3(95f, 0f, 0f), 6);
		Frames(2);
		HealthJauge health = Object.FindObjectOfType<HealthJauge>();
		Assert.Equal(4, health.HealthPoints);
		Assert.Equal(0.4f, health.renderer.material.GetFloat("_Fill"), 3);
		Assert.Contains(Object.FindObjectsOfType<GUIText>(), t => t.enabled && t.text == "4 / 10");
		Assert.Equal(940, game.LevelScore);
		Assert.False(sub.renderer.enabled);
		Assert.True(sub.transform.Find("Damaged").gameObject.activeSelf);
		Frames(4);
		// A few frames after the hit, the camera is off the submarine because of its shake; after
		// 64 more frames it is back on it.
		Assert.NotEqual((Vector2) sub.transform.position, (Vector2) Camera.main.transform.position);
		Frames(64);
		Assert.Equal((Vector2) sub.transform.position, (Vector2) Camera.main.transform.position);

		Rock("Wreck", sub.transform.position + new Vector3(0f, 95f, 0f), 6);
		Frames(2);
		Assert.Equal(0, health.HealthPoints);
		// The score falls by 40, not 60: only the 4 remaining health points are counted, and
		// health stops at 0.
		Assert.Equal(900, game.LevelScore);
		Assert.True(sub.transform.Find("Destroyed").gameObject.activeSelf);
		Assert.False(sub.transform.Find("Damaged").gameObject.activeSelf);
		Frames(200);
		// 200 frames after the sinking, the level fails.
		Assert.Equal("LevelEndFail", Application.loadedLevelName);
	}

	// Job 10: each enemy's own gesture, the wrong one, and an enemy touching the submarine.
	[Fact]
	public void Job10_TapOrDragPushesAnEnemyAwayWhileTheWrongGestureOrATouchPopsAnAcidCloud() {
		GameManager game = Boot("M1T1");
		Submarine(Vector3.zero).SetActive(true);
		// The cloud prefab: an active object under an inactive holder, so only its copies live.
		GameObject cloud = Child(Place("Prefabs"), "AcidCloud", typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(AcidCloud));
		cloud.GetComponent<CircleCollider2D>().isTrigger = true;
		cloud.GetComponent<CircleCollider2D>().radius = 120f;
		cloud.GetComponent<AcidCloud>().damageCount = 1;
		// The jellyfish lies to the right of the submarine and answers taps; the eel lies to the
		// left and answers drags.
		Enemy jelly = MakeEnemy("Jelly", new Vector3(250f, 0f, 0f), Enemy.Behavior.OnTap, cloud);
		Enemy eel = MakeEnemy("Eel", new Vector3(-250f, 0f, 0f), Enemy.Behavior.OnDrag, cloud);
		Frames(1);

		Tap(OnScreen(jelly.transform));
		Frames(2);
		// The right gesture pushes the jellyfish away along +x and makes no cloud.
		Assert.True(jelly.rigidbody2D.velocity.x > 0f);
		Assert.Empty(Object.FindObjectsOfType<AcidCloud>());
		Tap(OnScreen(eel.transform));
		Frames(2);
		Assert.True(eel.rigidbody2D.velocity.x < 0f);
		// A tap on the eel is the wrong gesture: it still pushes the eel away along -x, but pops
		// one cloud.
		Assert.Single(Object.FindObjectsOfType<AcidCloud>());
		Vector2 from = OnScreen(eel.transform);
		Input.SetTouches(new Touch { fingerId = 1, position = from, phase = TouchPhase.Began });
		Frames(1);
		Input.SetTouches(new Touch { fingerId = 1, position = from + new Vector2(0f, 40f), phase = TouchPhase.Moved });
		Frames(2);
		Assert.True(eel.rigidbody2D.velocity.y > 0f);
		// A 40 px drag upward pushes the eel along +y with no new cloud, and no cloud has hurt the
		// submarine so far.
		Assert.Single(Object.FindObjectsOfType<AcidCloud>());
		Assert.Equal(0, game.Damages);

		// The jellyfish drifts into the submarine: its cloud burns on entry, then every second.
		jelly.transform.position = new Vector3(70f, 0f, 0f);
		Frames(3);
		Assert.Equal(2, Object.FindObjectsOfType<AcidCloud>().Length);
		// The cloud's damageCount of 1 hits on entry, and a second hit follows 60 frames later.
		Assert.Equal(1, game.Damages);
		Frames(60);
		Assert.Equal(2, game.Damages);
	}

	// Job 11: a lever shows the objective screen, whose end shows a tutorial arrow; a checkpoint reveals a wreck.
	[Fact]
	public void Job11_ALeverAndACheckPointFireActivatorsThatShowTheObjectiveScreenAnArrowAndAWreck() {
		GameManager game = Boot("M1T1");
		GameObject sub = Submarine(Vector3.zero);
		sub.SetActive(true);
		GameObject arrow = Place("Arrow", typeof(TutorialIndicator));
		arrow.GetComponent<TutorialIndicator>().arrow = arrow.transform;
		arrow.SetActive(true);
		GameObject screen = Place("ObjectiveScreen", typeof(LevelObjectiveScreen), typeof(BasicActivator));
		screen.layer = LayerMask.NameToLayer("Dialogs");
		// The screen component stays disabled until the lever's route fires it.
		screen.GetComponent<LevelObjectiveScreen>().enabled = false;
		screen.SetActive(true);
		GameObject lever = Place("Lever", typeof(BoxCollider2D), typeof(BasicActivator), typeof(ActivatorButton));
		lever.transform.position = new Vector3(300f, -300f, 0f);
		lever.transform.localScale = new Vector3(60f, 60f, 1f);
		lever.SetActive(true);
		GameObject wreck = Circle("Wreck", new Vector3(400f, 300f, 0f), 30f, typeof(SpriteRenderer), typeof(Revealable), typeof(SonarEmitter));
		wreck.GetComponent<Revealable>().revealed = false;
		wreck.SetActive(true);
		GameObject checkPoint = Circle("CP1", new Vector3(0f, 400f, 0f), 40f, typeof(SpriteRenderer), typeof(CheckPoint), typeof(BasicActivator));
		checkPoint.GetComponent<CircleCollider2D>().isTrigger = true;
		checkPoint.SetActive(true);
		Route(lever.GetComponent<BasicActivator>(), screen.GetComponent<LevelObjectiveScreen>());
		Route(screen.GetComponent<BasicActivator>(), arrow.GetComponent<TutorialIndicator>());
		Route(checkPoint.GetComponent<BasicActivator>(), wreck.GetComponent<Revealable>());
		Frames(1);
		Assert.False(arrow.activeSelf);

		Tap(OnScreen(lever.transform));
		Frames(1);
		Assert.True(GameManager.Paused);
		// The title shown for M1T1 reads "World 1 - Mission 1".
		Assert.Contains(Object.FindObjectsOfType<GUIText>(), t => t.text == "World 1 - Mission 1");
		Frames(30);
		Tap(new Vector2(512f, 384f));
		Frames(40);
		Assert.False(GameManager.Paused);
		// After a tap and 40 frames the screen is destroyed. Its activator then fires the route
		// that shows the arrow.
		Assert.True(screen == null);
		Assert.True(arrow.activeSelf);

		sub.transform.position = checkPoint.transform.position;
		Frames(2);
		// A checkpoint that the submarine enters is recorded by name, and its route reveals the
		// wreck.
		Assert.Equal(new[] { "CP1" }, game.CheckPoints);
		Assert.True(wreck.GetComponent<SonarEmitter>().Found);
		Frames(40);
		Assert.True(checkPoint == null);
	}

	// Rules of damage (job 9): GameManager.PushDamages' cooldown, its force flag and exploded mines.
	[Fact]
	public void PushDamagesWaitsItsCooldownInRealTimeUnlessForcedAndStillCountsAnExplodingObjectiveMine() {
		GameManager game = Boot("M1T1");
		GameObject sub = Submarine(Vector3.zero);
		Detector(sub);
		sub.SetActive(true);
		// The rock sits at 500 px, apart from the submarine, so it only serves as the source of
		// the pushed damage.
		DamageGenerator rock = Rock("Rock", new Vector3(500f, 0f, 0f), 1);
		Frames(61);
		Assert.True(game.PushDamages(rock, 3));
		Assert.False(game.PushDamages(rock, 3));
		Assert.True(game.PushDamages(rock, 3, true));
		// Damages is 6 = 3 + 3: the refused second push adds nothing, while the forced one goes
		// through the cooldown.
		Assert.Equal(6, game.Damages);
		// The cooldown runs on real time, paused or not.
		GameManager.TogglePause();
		Frames(61);
		// 61 frames pass while paused, and the cooldown still ends.
		Assert.True(game.PushDamages(rock, 1));
		GameManager.TogglePause();

		// An objective mine that the submarine hits within the cooldown.
		Mine mine = MineAt("Mine", new Vector3(60f, 0f, 0f), Mine.DefuseMode.Passive);
		Frames(2);
		Assert.True(mine == null);
		Assert.Equal(1, game.ExplodedMines);
		// Damages stays at the 7 from 3 + 3 + 1, because the mine hits within the cooldown. The
		// mine still counts as exploded, and the score is 1000 - 70.
		Assert.Equal(7, game.Damages);
		Assert.True(sub.transform.Find("Destroyed").gameObject.activeSelf);
		Assert.Equal(1000 - 7 * 10, game.LevelScore);
	}

	// Rules of mines and blasts (jobs 8 and 9): MovingMine's timer and DamageGenerator's blast by distance.
	[Fact]
	public void AMovingMineCountsDownOnceTheSubmarineComesNearThenBlastsItByDistance() {
		GameManager game = Boot("M1T1");
		Submarine(Vector3.zero).SetActive(true);
		GameObject go = Circle("MovingMine", new Vector3(150f, 0f, 0f), 20f, typeof(CircleCollider2D), typeof(MovingMine));
		// Circle's own collider comes first, so index 1 is the extra one, the detection zone. The
		// submarine, at 150 px, is inside its 200 px radius.
		CircleCollider2D detection = go.GetComponents<CircleCollider2D>()[1];
		detection.isTrigger = true;
		detection.radius = 200f;
		MovingMine mine = go.GetComponent<MovingMine>();
		mine.detectionZone = detection;
		mine.deflagrationZone = Child(go, "Deflagration", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>();
		mine.deflagrationZone.radius = 300f;
		mine.explosionDelay = 2f;
		mine.maxIndirectDamageCount = 6;
		mine.isObjective = false;
		go.SetActive(true);
		Frames(3);
		// The red counter shows the 2 s of explosionDelay, and 60 frames later it shows 1.
		Assert.Contains(Object.FindObjectsOfType<GUIText>(), t => t.text == "2" && t.color.Equals(Color.red));
		Frames(60);
		Assert.Contains(Object.FindObjectsOfType<GUIText>(), t => t.text == "1");
		Assert.Equal(0, game.Damages);

		Frames(70);
		Assert.True(mine == null);
		// The counter has been returned to its pool once the mine has blown.
		Assert.Equal(0, GameObjectPool.GetInstance("MineCounter").Allocated);
		// 150 px from a 300 px blast: half of 6 points.
		Assert.Equal(3, game.Damages);
	}

	// Rules of steering (job 6): ControlBar's value and a DirectionWheel submarine turned by torque.
	[Fact]
	public void AHeldControlBarReadsItsHalfToTheEndAndTurnsADirectionWheelSubmarineClockwise() {
		Boot("M1T1");
		GameObject track = Place("Track", typeof(SpriteRenderer));
		track.transform.position = new Vector3(300f, -200f, 0f);
		// The track is 40 by 200 px. The handle, at 0.2 of its height, is a 40 px square.
		track.transform.localScale = new Vector3(40f, 200f, 1f);
		GameObject handle = Child(track, "Handle", typeof(BoxCollider2D), typeof(ControlBar));
		handle.transform.localScale = new Vector3(1f, 0.2f, 1f);
		ControlBar bar = handle.GetComponent<ControlBar>();
		bar.horizontal = false;
		bar.resetOnMouseUp = true;
		track.SetActive(true);
		GameObject sub = Submarine(Vector3.zero);
		SubmarineController controller = sub.GetComponent<SubmarineController>();
		controller.controllerMode = SubmarineController.ControllerMode.DirectionWheel;
		controller.angularSpeed = 10000f;
		controller.directionBar = bar;
		sub.SetActive(true);
		Frames(1);

		Vector2 grip = OnScreen(handle.transform);
		Input.SetTouches(new Touch { fingerId = 1, position = grip, phase = TouchPhase.Began });
		Frames(1);
		Input.SetTouches(new Touch { fingerId = 1, position = grip + new Vector2(0f, 50f), phase = TouchPhase.Moved });
		Frames(1);
		// 50 px is half of the 100 px from the track's centre to its end, so the bar reads 0.5.
		Assert.Equal(0.5f, bar.Position, 3);
		Input.SetTouches(new Touch { fingerId = 1, position = grip + new Vector2(0f, 300f), phase = TouchPhase.Moved });
		Frames(10);
		// A move of 300 px goes past the end, and the value stops at 1.
		Assert.Equal(1f, bar.Position, 3);
		Assert.True(sub.rigidbody2D.angularVelocity < 0f);
		// Negative angular velocity turns clockwise, so z wraps down from 360 into 180 to 359.9.
		Assert.InRange(sub.transform.eulerAngles.z, 180f, 359.9f);

		Input.SetTouches(new Touch { fingerId = 1, position = grip + new Vector2(0f, 300f), phase = TouchPhase.Ended });
		Frames(1);
		Assert.Equal(0f, bar.Position);
		// With resetOnMouseUp the release sets the value to 0 and moves the handle back to the
		// centre of the track.
		Assert.Equal(track.transform.position, handle.transform.position);
	}

	// env_discovered judges the emitters of the loaded level (M2L1's main objective).
	[Fact]
	public void EnvDiscoveredStaysLiveUntilTheSonarRevealsTheLevelsHiddenRockThenTheLevelIsWon() {
		GameManager game = Boot("M2L1");
		// There is no sonar button; the wave is sent directly with SendWave.
		SonarEmitter sonar = SonarSubmarine(null).GetComponent<SonarEmitter>();
		Hidden("Rock", new Vector3(400f, 0f, 0f), 9);
		Frames(30);
		// Without a wave, the hidden rock keeps the objective live and the level stays loaded.
		Assert.Equal(EndLevelCases.Live, game.LevelMainObjectiveStatus);
		Assert.Equal("M2L1", Application.loadedLevelName);

		sonar.SendWave();
		Frames(60);
		Assert.True(game.LevelHasCompletedObjective(0));
		Assert.Equal("LevelEndSuccess", Application.loadedLevelName);
	}

	// Job 11's ActivatorTrigger and TorpedoLauncher: a torpedo where no mine woke a DamageGenerator first.
	[Fact]
	public void ATorpedoTrapFiredInALevelWithoutMinesDamagesTheSubmarineByItsDistanceToTheBlast() {
		GameManager game = Boot("M1T1");
		GameObject sub = Submarine(Vector3.zero);
		sub.SetActive(true);
		GameObject trap = Place("Trap", typeof(BoxCollider2D), typeof(ActivatorTrigger));
		// The trap's 150 px square around the origin holds the submarine from the start.
		trap.transform.localScale = new Vector3(150f, 150f, 1f);
		trap.GetComponent<BoxCollider2D>().isTrigger = true;
		trap.GetComponent<ActivatorTrigger>().triggerObject = sub;
		trap.SetActive(true);
		GameObject launcher = Place("Launcher", typeof(TorpedoLauncher));
		launcher.transform.position = new Vector3(-100f, 100f, 0f);
		launcher.SetActive(true);
		GameObject wall = Place("Wall", typeof(BoxCollider2D));
		// The wall spans x 58 to 98 and y -100 to 300, between the launcher at (-100, 100) and the
		// submarine.
		wall.transform.position = new Vector3(78f, 100f, 0f);
		wall.transform.localScale = new Vector3(40f, 400f, 1f);
		wall.SetActive(true);
		Route(trap.GetComponent<ActivatorTrigger>(), launcher.GetComponent<TorpedoLauncher>(), ActivatorRouter.ForwardMode.ForwardEnableOnly);
		Frames(300);

		float distance = ((Vector2) Object.FindObjectOfType<Explosion>().transform.position).magnitude;
		Assert.InRange(distance, 100f, 119f);
		// Damage is 80 scaled by how close the blast was within 120 px and rounded up: at 110 px,
		// 80 * (1 - 110 / 120) = 6.67, which gives 7.
		Assert.Equal(Mathf.CeilToInt(80 * (1f - distance / 120f)), game.Damages);
		// The torpedo has gone back to its pool.
		Assert.Equal(0, GameObjectPool.GetInstance("Torpedo").Allocated);
		Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Exception"));
	}

	// Job 11's FollowPath and ActivatorRouter: the path tween runs while its trigger holds the submarine.
	[Fact]
	public void FollowPathGoesFromWaypointToWaypointWhileItsTriggerHoldsTheSubmarine() {
		Boot("M1T1");
		// At x -300 the submarine starts outside the 100 px zone, which spans -50 to 50.
		GameObject sub = Submarine(new Vector3(-300f, 0f, 0f));
		sub.SetActive(true);
		GameObject zone = Place("Zone", typeof(BoxCollider2D), typeof(ActivatorTrigger));
		zone.transform.localScale = new Vector3(100f, 100f, 1f);
		zone.GetComponent<BoxCollider2D>().isTrigger = true;
		zone.GetComponent<ActivatorTrigger>().triggerObject = sub;
		zone.SetActive(true);
		GameObject gate = Place("Gate", typeof(FollowPath));
		FollowPath path = gate.GetComponent<FollowPath>();
		path.waypoints = new List<WayPoint> { WayPointAt(200f, 0f), WayPointAt(200f, 200f), WayPointAt(400f, 200f) };
		path.speed = 100f;
		path.looping = false;
		path.enabled = false;
		gate.SetActive(true);
		Route(zone.GetComponent<ActivatorTrigger>(), path);
		Frames(30);
		// While the zone is empty, the gate waits on the first waypoint.
		Assert.Equal(new Vector3(200f, 0f, 0f), gate.transform.position);

		sub.transform.position = Vector3.zero;
		Frames(60);
		Assert.Equal(200f, gate.transform.position.x, 3);
		// At 100 px a second, 60 frames carry the gate 100 px from (200, 0) towards (200, 200), so
		// y is about 100.
		Assert.InRange(gate.transform.position.y, 90f, 110f);
		sub.transform.position = new Vector3(-300f, 0f, 0f);
		Frames(2);
		Vector3 stopped = gate.transform.position;
		path.SetActive(false);
		Frames(60);
		// Once the submarine has left and the path has been set inactive, the gate stays where it
		// stopped.
		Assert.Equal(stopped, gate.transform.position);

		sub.transform.position = Vector3.zero;
		Frames(240);
		Assert.Equal(400f, gate.transform.position.x, 3);
		// 100 px remain to (200, 200) and 200 px more to (400, 200), which at 100 px a second
		// takes 180 frames. Within 240 frames the path, which does not loop, ends at the last
		// waypoint.
		Assert.Equal(200f, gate.transform.position.y, 3);
	}

	// Rules of currents (job 11): a TimerActivator switches a Flow, which pushes along its own x axis only while on.
	[Fact]
	public void ATimerActivatorSwitchesACurrentThatPushesABodyAlongItsAxisOnlyWhileOn() {
		Boot("M1T1");
		GameObject current = Place("Current", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Flow));
		current.transform.localScale = new Vector3(400f, 200f, 1f);
		// Turned 90 degrees about z, the current's x axis points along world +y, so it pushes
		// upward and leaves x at 0.
		current.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		current.GetComponent<BoxCollider2D>().isTrigger = true;
		current.renderer.material.mainTexture = new Texture2D(64, 64);
		current.SetActive(true);
		GameObject crate = Circle("Crate", Vector3.zero, 10f, typeof(Rigidbody2D));
		crate.SetActive(true);
		GameObject clock = Place("Clock", typeof(TimerActivator));
		clock.GetComponent<TimerActivator>().intervals = new List<float> { 1f };
		clock.SetActive(true);
		Route(clock.GetComponent<TimerActivator>(), current.GetComponent<Flow>());
		Rigidbody2D body = crate.rigidbody2D;

		// With intervals of 1 s, the current is on over frames 0 to 60, off over 60 to 120, and on
		// again after that. The checks fall at frames 30 (on), 75 and 95 (off, velocity unchanged)
		// and 140 (on again, faster).
		Frames(30);
		Assert.True(body.velocity.y > 0f);
		Assert.Equal(0f, body.velocity.x, 3);
		Frames(45);
		Vector2 off = body.velocity;
		Frames(20);
		Assert.Equal(off, body.velocity);
		Frames(45);
		Assert.True(body.velocity.y > off.y);
	}

	// The submarine's sonar (layer 10) and receiver, its waves finding layer 9.
	private static GameObject SonarSubmarine(AbstractButton button) {
		GameObject sub = Submarine(Vector3.zero, typeof(SonarEmitter), typeof(SonarReceiver));
		// The submarine is on layer 10, the layer that the hidden things' echoes look for, and its
		// waves hit only layer 9.
		sub.layer = 10;
		SonarEmitter sonar = sub.GetComponent<SonarEmitter>();
		sonar.activeEmitter = true;
		sonar.hiddenAtStart = false;
		sonar.angleRange = new AngleRange(0, 0);
		sonar.waveColliderLayers = 1 << 9;
		// The waves are set with a speed of 1 and a reach of 1000 px, and both the emitter and the
		// receiver use an angle range of (0, 0).
		sonar.waveSpeed = 1f;
		sonar.waveMaxDistance = 1000f;
		sub.GetComponent<SonarReceiver>().angleRange = new AngleRange(0, 0);
		sub.GetComponent<SubmarineController>().sonarButton = button;
		sub.SetActive(true);
		return sub;
	}

	// A hidden thing 40 px wide whose echoes look for the submarine's layer.
	private static SonarEmitter Hidden(string name, Vector3 position, int layer) {
		// A radius of 0.5, scaled by 40, gives a 20 px radius.
		GameObject go = Circle(name, position, 0.5f, typeof(SpriteRenderer), typeof(SonarEmitter));
		go.transform.localScale = new Vector3(40f, 40f, 1f);
		go.layer = layer;
		SonarEmitter emitter = go.GetComponent<SonarEmitter>();
		emitter.revealLocation = Vector3.zero;
		emitter.waveColliderLayers = 1 << 10;
		go.SetActive(true);
		return emitter;
	}

	private static void Detector(GameObject sub) {
		CircleCollider2D zone = Child(sub, "MineDetector", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(MineDetector)).GetComponent<CircleCollider2D>();
		zone.isTrigger = true;
		// The detector's trigger radius is 150 px; a mine inside it can be captured.
		zone.radius = 150f;
	}

	private static Mine MineAt(string name, Vector3 position, Mine.DefuseMode mode) {
		GameObject go = Circle(name, position, 20f, typeof(SpriteRenderer), typeof(Mine), typeof(SonarEmitter));
		go.GetComponent<SonarEmitter>().hiddenAtStart = false;
		Mine mine = go.GetComponent<Mine>();
		mine.defuseMode = mode;
		// Capture takes 1 s, or 60 frames.
		mine.captureDuration = 1f;
		go.SetActive(true);
		return mine;
	}

	private static DamageGenerator Rock(string name, Vector3 position, int damage) {
		GameObject go = Circle(name, position, 50f, typeof(DamageGenerator));
		go.GetComponent<DamageGenerator>().damageCount = damage;
		go.SetActive(true);
		return go.GetComponent<DamageGenerator>();
	}

	private static Enemy MakeEnemy(string name, Vector3 position, Enemy.Behavior behavior, GameObject cloud) {
		GameObject go = Place(name, typeof(Rigidbody2D), typeof(Enemy));
		go.transform.position = position;
		GameObject touch = Child(go, "Touch", typeof(CircleCollider2D), typeof(AbstractButton));
		touch.GetComponent<CircleCollider2D>().radius = 30f;
		// Only an enemy that answers drags gets a draggable touch button.
		touch.GetComponent<AbstractButton>().draggable = behavior == Enemy.Behavior.OnDrag;
		Enemy enemy = go.GetComponent<Enemy>();
		enemy.behavior = behavior;
		enemy.speed = 100f;
		enemy.generatedCloud = cloud.GetComponent<AcidCloud>();
		go.SetActive(true);
		return enemy;
	}

	private static WayPoint WayPointAt(float x, float y) {
		GameObject go = Place("WayPoint", typeof(WayPoint));
		go.transform.position = new Vector3(x, y, 0f);
		go.SetActive(true);
		return go.GetComponent<WayPoint>();
	}

	/// <summary>
	/// By default the router forwards everything.
	/// </summary>
	private static void Route(BasicActivator from, Activable to, ActivatorRouter.ForwardMode mode = ActivatorRouter.ForwardMode.ForwardAll) {
		GameObject go = Place("Router", typeof(ActivatorRouter));
		ActivatorRouter router = go.GetComponent<ActivatorRouter>();
		router.activator = from;
		router.activable = to;
		router.forwardMode = mode;
		go.SetActive(true);
	}

	private static void Follow(GameObject sub, Vector2 limitsSize) {
		GameObject limits = Place("Limits", typeof(BoxCollider2D));
		limits.GetComponent<BoxCollider2D>().isTrigger = true;
		limits.GetComponent<BoxCollider2D>().size = limitsSize;
		limits.SetActive(true);
		// CameraFollow is added to the main camera and kept inside the trigger box given as its
		// limits.
		CameraFollow follow = Camera.main.gameObject.AddComponent<CameraFollow>();
		follow.trackedObject = sub;
		follow.trackingLimits = limits;
	}

	// A 1024 px square of fog centred on the world's origin (2 px a texel).
	private static FogOfWarManager Fog() {
		GameObject go = Place("Fog", typeof(MeshFilter), typeof(MeshRenderer), typeof(FogOfWarManager));
		Mesh quad = new Mesh();
		// A unit quad centred on the origin, scaled to 1024, covers -512 to 512 on both axes.
		quad.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
		go.GetComponent<MeshFilter>().mesh = quad;
		go.transform.localScale = new Vector3(1024f, 1024f, 1f);
		go.SetActive(true);
		return go.GetComponent<FogOfWarManager>();
	}

	private static float FogAlpha(FogOfWarManager fog, Vector3 world) {
		Texture2D texture = (Texture2D) fog.renderer.material.mainTexture;
		// A world x or y is mapped to a texel by (v / 1024 + 0.5) * 512. The rock at (400, 0)
		// reads texel (456, 256), and the origin reads (256, 256).
		return texture.GetPixel((int) ((world.x / 1024f + 0.5f) * 512f), (int) ((world.y / 1024f + 0.5f) * 512f)).a;
	}

	// The level scene loaded from the world select screen, holding what `place` puts in it.
	private static GameManager Level(string level, Action place) {
		GameManager game = Boot("WorldSelect");
		// Common is not used here, so the camera is placed by hand, and only in the loaded level.
		EngineHost.PlaceScene = scene => {
			if (scene == level) {
				MainCamera();
				place();
			}
		};
		Application.LoadLevel(level);
		Frames(1);
		return game;
	}

	private static GameObject Circle(string name, Vector3 position, float radius, params Type[] types) {
		// The circle collider goes first, so GetComponent finds that one even when types adds a
		// second.
		GameObject go = Place(name, new[] { typeof(CircleCollider2D) }.Concat(types).ToArray());
		go.transform.position = position;
		go.GetComponent<CircleCollider2D>().radius = radius;
		return go;
	}

	private static Vector2 OnScreen(Component c) {
		// The component's world position is turned into a screen point through Camera.main.
		return Camera.main.WorldToScreenPoint(c.transform.position);
	}
}
