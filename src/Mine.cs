/*
 * A mine that a submarine captures by staying in range for captureDuration seconds, and that
 * explodes when touched. MineDetector sets InCaptureZone and InCapture, which start a capture
 * timer and a repeating pulse of pooled rings. OnRenderObject draws a red countdown arc from that
 * timer. Reading Captured completes the capture once the time has elapsed, activates any
 * BasicActivator and releases the pooled objects. Contact with a submarine spawns a pooled
 * explosion and destroys the mine.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiteRa.CommonTools.Controllers.Activators;
using Holoville.HOTween;
using MiteRa.CommonTools.Pools;
using MiteRa.CommonTools.Tracking;

[RequireComponent(typeof(CircleCollider2D))]
public class Mine : DamageGenerator
{
	/// <summary>
	/// Active mines progress only while the detector reports capturing input; Passive mines
	/// progress whenever they are in range.
	/// </summary>
	public enum DefuseMode { Active, Passive }
	
	#region Members
	public DefuseMode defuseMode = DefuseMode.Passive;
	// The duration to capture the mine
	public float captureDuration = 5;
	public bool isObjective = true;
	
	// Time at which the current capture started
	private float _startTime;
	
	// Is submarine in the distance display zone
	private bool _inCaptureZone = false;
	// Is submarine close enough to capture the mine
	private bool _inCapture = false;
	// Is the mine captured
	private bool _captured = false;
	
	private GameObject mineCounter;
	private List<GameObject> mineRings;
	
	// Used by render
	private static Matrix4x4 renderRotationMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, 90), Vector3.one);
	/// <summary>
	/// Created in the first Awake that finds it null, then shared by all mines.
	/// </summary>
	private static Material directColorMaterial;
	#endregion // Members
	
	#region Overrides
	protected override void Awake()
	{
		base.Awake();
		
		// The mine may have no AudioSource; one is registered in the "default" fx group only when
		// present.
		if (audio != null)
		{
			SoundManager.AddFxSource(audio, "default");
		}
		
		if (directColorMaterial == null)
		{
			directColorMaterial = new Material(Shader.Find("MiteRa/DirectColor"));
		}
	}
	
	protected void Update () {}
	
	protected void OnRenderObject()
	{
		if (_inCaptureZone)
		{
			// An Active mine shows the arc whenever it is in the zone and not captured, even
			// before a capture starts. A Passive mine shows it only during a capture.
			if
			((
				(defuseMode == DefuseMode.Active && !Captured)
				||
				(defuseMode == DefuseMode.Passive && InCapture)
			))
			{
				// The fraction of time remaining. With captureDuration 5 and 2 s elapsed, (5-2)/5
				// = 0.6, giving 216 degrees; the clamp pins it to 0 once time runs out.
				float phase = InCapture ? Mathf.Clamp01((captureDuration - (Time.time - _startTime)) / captureDuration) : 0;
				int arcDegrees = (int)(360 * phase);
				// During a capture, nothing is drawn once the arc reaches 0 degrees; outside a
				// capture, the draw runs with 0 degrees.
				if (!InCapture || arcDegrees > 0)
				{
					// The pass must be set before the immediate-mode arc drawing so the arc uses
					// this material.
					directColorMaterial.SetPass(0);
					ArcPainter.DrawThickArc(transform.localToWorldMatrix * renderRotationMatrix, 44, 48, arcDegrees, 0, Color.red);
				}
			}
		}
	}
	
	protected void OnDestroy()
	{
		// Returns the pooled objects to their pools so they are not destroyed along with the mine.
		DeallocateCounter();
		DeallocateRings();
	}
	#endregion // Overrides
	
	#region Methods
	private void DeallocateCounter()
	{
		if (mineCounter != null)
		{
			GameObjectPool.GetInstance("MineCounter").Deallocate(mineCounter);
			mineCounter = null;
		}
	}
	
	private void DeallocateRings()
	{
		// Stops the repeating AllocateRing started by ResetTime, so no new ring spawns after
		// cleanup.
		CancelInvoke();
		if (mineRings != null)
		{
			foreach (GameObject mineRing in mineRings)
			{
				GameObjectPool.GetInstance("MineRing").Deallocate(mineRing);
			}
			mineRings.Clear();
		}
	}
	
	/// <summary>
	/// A ring raises this when its tween ends; this handler only drops the sender from the tracking
	/// list.
	/// </summary>
	private void DeallocateRing(object sender, EventArgs args)
	{
		if (mineRings != null)
		{
			if (sender is GameObject)
			{
				mineRings.Remove((GameObject)sender);
			}
		}
	}
	
	/// <summary>
	/// Called every second by InvokeRepeating. Each ring grows from the collider radius to three
	/// times that radius over 2 s, for example from 0.5 to 1.5.
	/// </summary>
	private void AllocateRing()
	{
		if (mineRings == null)
		{
			mineRings = new List<GameObject>();
		}
		
		GameObject goRing = GameObjectPool.GetInstance("MineRing").Allocate(transform.position, Quaternion.identity);
		MineRing mineRing = goRing.GetComponent<MineRing>();
		// RequireComponent guarantees the collider is a CircleCollider2D, so the cast holds.
		mineRing.startRadius = ((CircleCollider2D)collider2D).radius;
		mineRing.endRadius = mineRing.startRadius * 3f;
		mineRing.duration = 2;
		mineRing.OnRequestDeallocate += new EventHandler(DeallocateRing);
		mineRings.Add(goRing);
	}
	
	/// <summary>
	/// Restarts the capture clock, clears any previous visuals, then spawns a ring at once and
	/// again every second.
	/// </summary>
	public void ResetTime()
	{
		_startTime = Time.time;
		
		DeallocateCounter();
		DeallocateRings();
		
		InvokeRepeating("AllocateRing", 0, 1);
	}
	#endregion // Methods
	
	#region Utils
	public bool InCaptureZone
	{
		get
		{
			return _inCaptureZone;
		}
		set
		{
			if (InCaptureZone != value)
			{
				_inCaptureZone = value;
			}
		}
	}
	
	public bool InCapture
	{
		get
		{
			return _inCapture;
		}
		set
		{
			// Acting only on a change matters because MineDetector assigns this on every update;
			// without the check, ResetTime would restart the timer on each call.
			if (InCapture != value)
			{
				_inCapture = value;
				if (_inCapture)
				{
					ResetTime();
				}
				else
				{
					DeallocateCounter();
					DeallocateRings();
				}
			}
		}
	}
	
	public bool Captured
	{
		get
		{
			// Capture completes lazily: only when this getter is read during a capture after the
			// duration has passed. For example, with a start at 10 and a duration of 5, the first
			// read after 15. _captured then stays true.
			if (!_captured && InCapture && (_startTime + captureDuration) < Time.time)
			{
				BasicActivator activator = GetComponent<BasicActivator>();
				if (activator != null)
				{
					activator.Active = true;
				}

				DeallocateCounter();
				DeallocateRings();
				_captured = true;
			}
			return _captured;
		}
	}
	#endregion // Utils
	#region Collisions
	
	protected void OnCollisionEnter2D(Collision2D coll)
	{
		// Colliders without a SubmarineController are ignored.
		SubmarineController submarine = coll.collider.GetComponent<SubmarineController>();
		if (submarine == null)
			return;
		GameObject goExplosion = GameObjectPool.GetInstance("Explosion").Allocate(transform.position, Quaternion.identity);
		Explosion explosion = goExplosion.GetComponentInChildren<Explosion>();
		explosion.sourceIsMine = true;
		DestroyOnKill();
	}
	#endregion //Collisions
	
	public void Kill()
	{
		// Collisions are turned off first so nothing touches the mine while it fades. The
		// SonarEmitter's Alpha then tweens to 0 over 1 s before destruction; without an emitter
		// the mine is destroyed immediately.
		if(collider2D) collider2D.enabled = false;
		SonarEmitter emitter = GetComponent<SonarEmitter>();
		if(emitter)
		{
			TweenParms pars = new TweenParms();
			pars.Prop("Alpha", 0);
			pars.OnComplete(DestroyOnKill);
			HOTween.To(emitter, 1f, pars);
			
			if (audio != null)
			{
				audio.Play();
			}
		}
		else DestroyOnKill();
	}
	
	private void DestroyOnKill()
	{
		Destroy(gameObject);
	}
	
	public override void DetonateWithoutDirectContact()
	{
		// Runs the base detonation before removing the mine.
		base.DetonateWithoutDirectContact();
		DestroyOnKill();
	}
}
