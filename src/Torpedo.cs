/*
 * Pooled torpedo. On enable it tweens accelerationPhase from 0 to 1 over 3 s with a cubic ease-in,
 * and FixedUpdate pushes the body along its local right axis with a force that grows with that
 * phase. Its bubble trail is moved out of the torpedo's hierarchy and tracked each physics step,
 * so it can keep fading after the torpedo is returned to the pool. Hitting anything but the
 * submarine detonates it and raises OnRequestDeallocate for the pool owner.
 */
using UnityEngine;
using System;
using MiteRa.CommonTools.Pools;
using Holoville.HOTween;

using EventInfo = System.Reflection.EventInfo;

public class Torpedo : DamageGenerator, IObjectPoolable, IPoolableObjectComponent {

	public AudioClip launchSound;
	public float speed = 100f;
	public int maxIndirectDamageCount = 80; // The number of points needed to sink the submarine when the impact is indirect
	/// <summary>
	/// Public so HOTween can set it by name; excluded from serialization.
	/// </summary>
	[NonSerialized] public float accelerationPhase; // Tweened
	private Tweener tweener;
	private ParticleSystem bubbles;
	private float bubbleEmissionRate;
	private Vector3 bubbleLocalPosition;

	public event EventHandler OnRequestDeallocate;

	protected override void Awake() {
		base.Awake();
		bubbles = GetComponentInChildren<ParticleSystem>();
		bubbleLocalPosition = bubbles.transform.localPosition;
		// Reparenting lets the bubbles outlive the torpedo's deactivation; DontDestroyOnLoad keeps
		// them across scene loads.
		bubbles.transform.parent = transform.parent;
		bubbleEmissionRate = bubbles.emissionRate;
		bubbles.gameObject.SetActive(false);
		DontDestroyOnLoad(bubbles.gameObject);
	}

	void OnEnable() {
		if (tweener == null) {
			TweenParms parms = new TweenParms()
				.Prop("accelerationPhase", 1)
				.Ease(EaseType.EaseInCubic)
				.AutoKill(false);
			tweener = HOTween.To(this, 3, parms);
		}
		else {
			tweener.Restart();
		}
		if (!SoundManager.FxMuted && launchSound != null) {
			// The launch sound plays at the submarine's position, and only when a submarine
			// exists.
			SubmarineController submarine = FindObjectOfType(typeof(SubmarineController)) as SubmarineController;
			if (submarine != null) {
				AudioSource.PlayClipAtPoint(launchSound, submarine.transform.position);
			}
		}

	}

	void FixedUpdate() {
		// Speed
		Vector2 dir = transform.TransformDirection(Vector2.right);
		// The force scales with the phase, e.g. at phase 0.5 it is half of speed.
		rigidbody2D.AddForce(dir * speed * accelerationPhase);

		// Bubble position
		bubbles.transform.position = transform.TransformPoint(bubbleLocalPosition);
	}

	public void Allocate() {
		// Cancels a DeactivateBubbles still pending from an earlier deallocation, so a reused
		// torpedo's trail is not hidden 2 s into its new life.
		CancelInvoke();
		accelerationPhase = 0f;
		bubbles.gameObject.SetActive(true);
		bubbles.Clear();
		bubbles.emissionRate = bubbleEmissionRate;
	}

	public void Deallocate() {
		bubbles.emissionRate = 0;
		// Emission stops at once, but the bubbles object is deactivated 2 s later so the existing
		// particles can remain until then.
		Invoke("DeactivateBubbles", 2f);
	}

	void DeactivateBubbles() {
		bubbles.gameObject.SetActive(false);
	}

	public void RequestDeallocate() {
		if (OnRequestDeallocate != null) {
			OnRequestDeallocate(gameObject, null);
		}
	}

	void OnCollisionEnter2D(Collision2D col) {
		// Don't auto detonate on sub
		if (col.collider.GetComponent<SubmarineController>() != null) {
			// On the submarine only an explosion is spawned from the pool; the torpedo neither
			// detonates nor requests deallocation here.
			GameObjectPool
				.GetInstance("Explosion")
					.Allocate(transform.position, Quaternion.identity);
			return;
		}

		// Otherwise, auto detonate on impact
		DetonateWithoutDirectContact();
		RequestDeallocate();
	}

	public override int IndirectDamageCount {
		get {
			return maxIndirectDamageCount;
		}
	}
}
