/*
 * Drives the player submarine. FixedUpdate reads the propulsion and direction bars and turns them
 * into force and rotation according to controllerMode, then drives engine particles and audio
 * pitch from the resulting speeds. The submarine reveals fog of war around a trigger object kept
 * at an offset from the hull and keeps a detached mine detector following the hull. Collisions
 * spawn pooled dust, push damage to the shared GameManager and switch between normal, damaged and
 * destroyed visuals. Awake needs Destroyed and Damaged children and sets up these helpers before
 * the first frame.
 */
using System.Collections;
using System.Collections.Generic;
using MiteRa.CommonTools;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Pools;
using MiteRa.CommonTools.Tracking;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SubmarineController : MonoBehaviour {
	/// <summary>
	/// Chooses the steering model in FixedUpdate: eased force plus torque, direct torque from the
	/// wheel, or eased rotation written to the transform.
	/// </summary>
	public enum ControllerMode {
		OriginalLegacy,
		DirectionWheel,
		DirectionWheelWithFixedAngle
	}

	public ControllerMode controllerMode;
	
	public float movementSpeed = 1;
	public float angularSpeed = 1;
	private enum HealthStatus {
		Ok,
		Damaged,
		Destroyed
	}
	private HealthStatus currentHealthStatus;
	/// <summary>
	/// A new status shows just one of the normal sprite, the Damaged child and the Destroyed child;
	/// setting the same status does nothing.
	/// </summary>
	private HealthStatus CurrentHealthStatus {
		get {
			return this.currentHealthStatus;
		}
		set {
			if(this.currentHealthStatus != value) {
				this.currentHealthStatus = value;
				this.renderer.enabled = this.currentHealthStatus == HealthStatus.Ok;
				this.damaged.SetActive(this.currentHealthStatus == HealthStatus.Damaged);
				this.destroyed.SetActive(this.currentHealthStatus == HealthStatus.Destroyed);
			}
		}
	}
	private GameObject destroyed;
	private GameObject damaged;
	private bool controlsAreKilled;
	public AbstractControlBar propulsionBar;
	private float currentPropulsionSpeed;
	public AbstractControlBar directionBar;
	private float currentDirectionSpeed;
	public AbstractButton sonarButton;
	public Texture2D sendButtonTexture;
	private bool sendButtonVisible = true;
	private SonarEmitter activeEmitter;
	
	public AbstractButton mineDefuser;

	private MineDetector mineDetector;
	
	private static GameManager gameManager;
	
	private void Awake () {
		// The GameManager is shared by all submarines; if the scene has none, a new object with
		// one is created.
		if(!SubmarineController.gameManager) {
			SubmarineController.gameManager = (GameManager) GameObject.FindObjectOfType(typeof(GameManager));
			if(!SubmarineController.gameManager) {
				GameObject go = new GameObject();
				SubmarineController.gameManager = go.AddComponent<GameManager>();
			}
		}
		
		this.mineDetector = this.GetComponentInChildren<MineDetector>();
		if(this.mineDetector != null) {
			// It is unparented so it does not inherit the hull's transform, and FixedUpdate copies
			// the hull's position and rotation to it each step.
			this.mineDetector.transform.parent = null;
		}
		
		// The checker is a separate trigger body of radius fowRadius, placed at
		// worldCheckerLocalPosition in hull space and moved every FixedUpdate.
		GameObject checkerGo = new GameObject();
		checkerGo.name = "WorldChecker";
		checkerGo.transform.localPosition = this.transform.TransformPoint(this.worldCheckerLocalPosition);
		checkerGo.AddComponent<Rigidbody2D>();
		CircleCollider2D cc = checkerGo.AddComponent<CircleCollider2D>();
		cc.isTrigger = true;
		cc.radius = this.fowRadius;
		this.checker = checkerGo.AddComponent<WorldVisibilityChecker>();
		this.fowManager = GameObject.FindObjectOfType<FogOfWarManager>();
		
		this.RevealCurrentPosition();
		
		if(this.leftParticleSystem != null) {
			this.leftParticleSystem.emissionRate = 0;
		}
		if(this.rightParticleSystem != null) {
			this.rightParticleSystem.emissionRate = 0;
		}
		
		if(this.sonarButton != null) {
			this.sonarButton.Clicked += (AbstractButton sender, Vector2 position) => { 
				this.SendSonarWave();
			};
		}
		
		// Only the first emitter flagged activeEmitter sends waves.
		SonarEmitter[] emitters = this.GetComponents<SonarEmitter>();
		foreach(SonarEmitter s in emitters) {
			if(s.activeEmitter) {
				this.activeEmitter = s;
				break;
			}
		}
		
		SoundManager.AddFxSource(this.engineAudioSource);
		
		// Both children must exist; their objects start hidden and CurrentHealthStatus shows them
		// later.
		this.destroyed = this.transform.FindChild("Destroyed").gameObject;
		this.destroyed.SetActive(false);
		this.damaged = this.transform.FindChild("Damaged").gameObject;
		this.damaged.SetActive(false);
	}
	
	private void SendSonarWave() {
		GoogleAnalytics.SendEvent("game_action", "send_sonar_wave", null);
		this.activeEmitter.SendWave();
	}
	
	public bool SendButtonVisible {
		get {
			return this.sendButtonVisible;
		}
		set {
			this.sendButtonVisible = value;
		}
	}
	
	private void OnGUI() {
		// Fallback IMGUI button used only when no sonarButton is assigned; it is centered
		// horizontally, with its top 85 scaled pixels above the bottom edge.
		if(this.sendButtonVisible && this.sonarButton == null && this.sendButtonTexture != null) {
			Vector2 buttonSize = ScreenTools.PixelsToScreenRatio(new Vector2(this.sendButtonTexture.width, this.sendButtonTexture.height));
			if(GUI.Button(new Rect((Screen.width-buttonSize.x)/2, Screen.height - ScreenTools.PixelToScreenRatio(85), buttonSize.x, buttonSize.y), this.sendButtonTexture, GUIStyle.none)) {
				this.SendSonarWave();
			}
		}
	}
	
	/// <summary>
	/// Returns the bar's value, or 0 when no propulsionBar is assigned.
	/// </summary>
	private float Propulsion {
		get {
			float p = 0;
			if(Mathf.Approximately(p, 0) && this.propulsionBar != null) {
				p = this.propulsionBar.Propulsion;
			}
			return p;
		}
	}
	
	/// <summary>
	/// Returns the bar's value, or 0 when no directionBar is assigned.
	/// </summary>
	private float Direction {
		get {
			float a = 0;
			if(Mathf.Approximately(a, 0) && this.directionBar != null) {
				a = this.directionBar.Direction;
			}
			return a;
		}
	}
	
	private void Update () {
		if(!GameManager.Paused) {
			this.RevealCurrentPosition();
			
			if(this.mineDefuser != null) {
				// The defuser button is shown only while defusable mines are active, and hiding it
				// also resets it.
				this.mineDefuser.gameObject.SetActive(this.mineDetector.HasActiveDefusingMines);
				if(!this.mineDefuser.gameObject.activeSelf) {
					this.mineDefuser.Reset();
				}
			}
		}
	}

	private void FixedUpdate () {
		// Followers are moved before the pause check so they stay attached while paused.
		this.checker.transform.localPosition = this.transform.TransformPoint(this.worldCheckerLocalPosition);

		if(this.mineDetector != null) {
			this.mineDetector.transform.position = this.transform.position;
			this.mineDetector.transform.rotation = this.transform.rotation;
		}

		if(GameManager.Paused) {
			return;
		}
		
		float addSpeed = 0;
		float angSpeed = 0;
		if(!this.controlsAreKilled) {
			if(this.controllerMode == ControllerMode.OriginalLegacy) {
				// Interpol on propulsion
				float interpolSpeed = Mathf.Abs(this.currentPropulsionSpeed) > Mathf.Abs(this.Propulsion) ? 0.05f : 0.025f;
				// Slowing down eases at 0.05 per step and speeding up at 0.025; from 0 toward 1
				// the speed goes to 0.025, then about 0.049.
				this.currentPropulsionSpeed = Mathf.Lerp(this.currentPropulsionSpeed, this.Propulsion, interpolSpeed);
				// Tiny leftovers are snapped to 0 so particles and engine pitch can settle to
				// idle.
				if(Mathf.Abs(this.currentPropulsionSpeed) < 0.001f) {
					this.currentPropulsionSpeed = 0;
				}
				addSpeed = this.currentPropulsionSpeed * this.movementSpeed;
				
				// Interpol on direction
				interpolSpeed = Mathf.Abs(this.currentDirectionSpeed) > Mathf.Abs(this.Direction) ? 0.05f : 0.025f;
				// Direction is negated, so a positive bar value gives negative torque, which turns
				// clockwise.
				this.currentDirectionSpeed = Mathf.Lerp(this.currentDirectionSpeed, -this.Direction, interpolSpeed);
				if(Mathf.Abs(this.currentDirectionSpeed) < 0.001f) {
					this.currentDirectionSpeed = 0;
				}
				angSpeed = this.currentDirectionSpeed * this.angularSpeed;
				
				this.rigidbody2D.AddForce(this.transform.TransformDirection(new Vector3(addSpeed, 0, 0)));
				this.rigidbody2D.AddTorque(angSpeed * 100);
			} else {
				// In the wheel modes propulsion follows the bar directly, with no easing.
				this.currentPropulsionSpeed = this.Propulsion;
				if(Mathf.Abs(this.currentPropulsionSpeed) < 0.001f) {
					this.currentPropulsionSpeed = 0;
				}
				addSpeed = this.currentPropulsionSpeed * this.movementSpeed;
				
				if(this.controllerMode == ControllerMode.DirectionWheel) {
					this.currentDirectionSpeed = -this.Direction;
				} else {
					float interpolSpeed;
					// Easing is 0.025 when the bar is centred or has the same sign as
					// currentDirectionSpeed, and 0.1 when their signs differ.
					if(this.Direction == 0 || (this.Direction >= 0 && this.currentDirectionSpeed >= 0) || (this.Direction <= 0 && this.currentDirectionSpeed <= 0)) {
						interpolSpeed = 0.025f;
					} else {
						interpolSpeed = 0.1f;
					}
					this.currentDirectionSpeed = Mathf.Lerp(this.currentDirectionSpeed, -this.Direction, interpolSpeed);
				}
				if(Mathf.Abs(this.currentDirectionSpeed) < 0.001f) {
					this.currentDirectionSpeed = 0;
				}
				angSpeed = this.currentDirectionSpeed * this.angularSpeed;
				
				this.rigidbody2D.AddForce(this.transform.TransformDirection(new Vector3(addSpeed, 0, 0)));
				if(this.controllerMode == ControllerMode.DirectionWheel) {
					this.rigidbody2D.AddTorque(angSpeed);
				} else {
					// Rotation is written directly, angSpeed degrees per second about z, with no
					// torque; angularSpeed 90 at full turn gives 90 degrees per second.
					Vector3 rotate = this.transform.rotation.eulerAngles; 
					this.transform.rotation = Quaternion.Euler(rotate.x, rotate.y, rotate.z + angSpeed * Time.deltaTime);
				}
			}
			
			bool moving = !Mathf.Approximately(addSpeed, 0);
			bool turning = !Mathf.Approximately(angSpeed, 0);
			
			// While turning, each side emits at least what propulsion needs; the left rises with a
			// negative turn speed and the right with a positive one.
			if(moving || turning) {
				if(this.leftParticleSystem != null && this.rightParticleSystem != null) {
					if(!turning) {
						this.leftParticleSystem.emissionRate = this.maxEngineEmissionRate * Mathf.Abs(this.currentPropulsionSpeed);
						this.rightParticleSystem.emissionRate = this.maxEngineEmissionRate * Mathf.Abs(this.currentPropulsionSpeed);
					} else {
						this.leftParticleSystem.emissionRate = this.maxEngineEmissionRate * Mathf.Max(Mathf.Abs(this.currentPropulsionSpeed), Mathf.Abs(Mathf.Min(0,this.currentDirectionSpeed)));
						this.rightParticleSystem.emissionRate = this.maxEngineEmissionRate * Mathf.Max(Mathf.Abs(this.currentPropulsionSpeed), Mathf.Max(0, this.currentDirectionSpeed));
					}
				}
			} else if(this.leftParticleSystem != null && this.rightParticleSystem != null) {
				this.leftParticleSystem.emissionRate = 0;
				this.rightParticleSystem.emissionRate = 0;
			}
			
			if(this.engineAudioSource != null) {
				// Pitch runs from 0.1 at rest to 1.0 at full speed; a speed of 0.5 gives 0.55.
				this.engineAudioSource.pitch = Mathf.Max(Mathf.Abs(this.currentDirectionSpeed),Mathf.Abs(this.currentPropulsionSpeed)) * 0.9f + 0.1f;
			}
			
			// Explode mines
			if(this.mineDetector != null && this.mineDetector.HasNearMines()){
				// Mines are updated only when some are near, and the call passes whether the
				// defuser button is held.
				this.mineDetector.UpdateMines(this.mineDefuser != null && this.mineDefuser.isButtonDown);
			}
		}
	}
	
	private WorldVisibilityChecker checker;
	public Vector3 worldCheckerLocalPosition;
	private FogOfWarManager fowManager;
	public float fowRadius = 180;

	public AudioSource engineAudioSource;
	
	public ParticleSystem leftParticleSystem;
	public ParticleSystem rightParticleSystem;
	public float maxEngineEmissionRate = 50;
	
	public int minDamageInterval = 1;
	
	/// <summary>
	/// The circle is centred on the checker, not the hull, so worldCheckerLocalPosition moves the
	/// revealed area.
	/// </summary>
	private void RevealCurrentPosition() {
		if(this.fowManager != null) {
			this.fowManager.RevealCircleArea(this.checker.transform.position, this.fowRadius);
		}
	}
	
	public void ResetControls() {
		if(this.propulsionBar != null) {
			this.propulsionBar.Reset();
		}
		if(this.directionBar != null) {
			this.directionBar.Reset();
		}
	}
	
	/// <summary>
	/// Setting controlsAreKilled makes FixedUpdate skip all steering, effects and mine updates; the
	/// engine also drops to idle pitch and emits no particles.
	/// </summary>
	public void KillControls() {
		this.controlsAreKilled = true;
		if(this.engineAudioSource != null) {
			this.engineAudioSource.pitch = 0.1f;
		}
		if(this.leftParticleSystem != null) {
			this.leftParticleSystem.emissionRate = 0;
		}
		if(this.rightParticleSystem != null) {
			this.rightParticleSystem.emissionRate = 0;
		}
	}
		
	private List<ParticleSystem> dustGenerators;
	
	private void UpdateDustGenerators(ContactPoint2D[] contactPoints = null) {
		// Finished dust systems go back to the pool first, looping backwards so RemoveAt keeps the
		// indices valid. Then one system is allocated per contact point at z -10.
		GameObjectPool dustGeneratorsPool = GameObjectPool.GetInstance("DustGenerator");
		if(this.dustGenerators != null && this.dustGenerators.Count > 0) {
			for(int i = this.dustGenerators.Count-1; i >= 0; i--) {
				ParticleSystem ps = this.dustGenerators[i];
				if(ps.isStopped || ps.time >= ps.duration ) {
					dustGeneratorsPool.Deallocate(ps.gameObject);
					this.dustGenerators.RemoveAt(i);
				}
			}
		}
		
		if(contactPoints != null && contactPoints.Length > 0) {
			if(this.dustGenerators == null) {
				this.dustGenerators = new List<ParticleSystem>(contactPoints.Length);
			}
			for(int i = 0; i < contactPoints.Length; i++) {
				Vector2 point = contactPoints[i].point;
				GameObject go = dustGeneratorsPool.Allocate(new Vector3(point.x, point.y, -10), Quaternion.identity);
				this.dustGenerators.Add(go.GetComponent<ParticleSystem>());
			}
		}
	}
	
	/// <summary>
	/// Returns every tracked dust system to the pool after clearing its particles, skipping entries
	/// that were already destroyed.
	/// </summary>
	private void DeallocateDustGenerators() {
		GameObjectPool dustGeneratorsPool = GameObjectPool.GetInstance("DustGenerator");
		if(this.dustGenerators != null) {
			foreach(ParticleSystem ps in this.dustGenerators) {
				if(ps != null) {
					ps.Clear();
					dustGeneratorsPool.Deallocate(ps.gameObject);
				}
			}
			this.dustGenerators.Clear();
		}
	}
	
	private void OnDestroy() {
		this.DeallocateDustGenerators();
	}

	private IEnumerator OnCollisionEnter2D(Collision2D coll) {
		// Rotation is locked for the impact; the Mine and Torpedo branches unlock it again in the
		// non-fixed-angle modes, and other hits stay locked until OnCollisionExit2D.
		if(this.controllerMode != ControllerMode.DirectionWheelWithFixedAngle) {
			this.rigidbody2D.fixedAngle = true;
		}
		
		SonarEmitter emitter = coll.gameObject.GetComponent<SonarEmitter>();
		// Touching a hidden sonar emitter marks it as found.
		if(emitter && emitter.hiddenAtStart) {
			emitter.Found = true;
		}
		
		DamageGenerator dg = coll.gameObject.GetComponent<DamageGenerator>();
		if(dg != null) {
			if(dg.generatingDust && this.CurrentHealthStatus != HealthStatus.Destroyed) {
				this.UpdateDustGenerators(coll.contacts);
			}
			// The camera shakes and the status changes only when the GameManager accepts the
			// damage: a damage ratio of 1 destroys the submarine, and above one half damages it.
			if(dg.DirectDamageCount > 0 && SubmarineController.gameManager.PushDamages(dg, dg.DirectDamageCount, false)) {
				GameObject.FindObjectOfType<CameraFollow>().Shake();
				if(SubmarineController.gameManager.DamageRatio == 1) {
					this.CurrentHealthStatus = HealthStatus.Destroyed;
				} else if(SubmarineController.gameManager.DamageRatio > 0.5f) {
					this.CurrentHealthStatus = HealthStatus.Damaged;
				}
			}
			if(dg is Mine) {
				Mine m = (Mine) dg;
				// A mine that hits is dropped from the detector's near list, and an objective mine
				// destroys the submarine and kills its controls.
				this.mineDetector.RemoveFromNearMines(m);
				if(m.isObjective) {
					// Mine count as objective, set the submarine destoyed.
					this.CurrentHealthStatus = HealthStatus.Destroyed;
					this.controlsAreKilled = true;
				} else if(this.controllerMode != ControllerMode.DirectionWheelWithFixedAngle) {
					this.rigidbody2D.fixedAngle = false;
				}
			} else if(dg is Torpedo) {
				if(this.controllerMode != ControllerMode.DirectionWheelWithFixedAngle) {
					this.rigidbody2D.fixedAngle = false;
				}
				// The torpedo is released only after the current frame ends.
				yield return new WaitForEndOfFrame();
				((Torpedo) dg).RequestDeallocate();
			}
		}
	}
	
	private void OnCollisionStay2D(Collision2D coll) {
		DamageGenerator dg = coll.gameObject.GetComponent<DamageGenerator>();
		// While touching a dust-generating object, dust keeps spawning at the contacts and
		// finished systems are pruned.
		if(dg != null && dg.generatingDust) {
			this.UpdateDustGenerators(coll.contacts);
		}
	}
	
	private void OnCollisionExit2D(Collision2D coll) {
		if(this.controllerMode != ControllerMode.DirectionWheelWithFixedAngle) {
			this.rigidbody2D.fixedAngle = false;
		}
		
		// With no contacts this call only prunes finished dust systems.
		this.UpdateDustGenerators(null);
	}
}
