/*
 * Animated two-state lever button. Each click flips the state, kills a running tween, plays the up
 * or down clip, and tweens Phase to 0 (up) or 1 (down) with a bounce. The tween lasts exactly the
 * clip's length and raises soundClipCompleted when it ends. The Phase setter drives all visuals:
 * it rotates the lever, swells the grip, and reshapes the branch meshes. Update pins the axe and
 * grip world rotations every frame.
 */
using System;

using UnityEngine;
using MiteRa.CommonTools;
using MiteRa.CommonTools.Controllers;
using Holoville.HOTween;

[RequireComponent(typeof(AudioSource))]
public class LeverButton : AbstractButton
{
	bool _isUp = true;
	GameObject axe;
	GameObject branchesUp;
	GameObject branchesDown;
	GameObject grip;
	Tweener tweener;
	float _phase = 0;
	Vector3 originalAxeRotation;
	Vector3 originalGripRotation;

	public AudioClip downwardSound;
	public AudioClip upwardSound;

	public bool IsUp {
		get {
			return _isUp;
		}
		set {
			if (value != _isUp) {
				_isUp = value;
				// Jumps Phase straight to its end value, with no sound or tween.
				Phase = _isUp ? 0 : 1;
			}
		}
	}
	
	protected event EventHandler soundClipCompleted;

	protected override void Awake() {
		base.Awake();
		Clicked += OnButtonClicked;
		InitMembers();
	}

	void Update() {
		// we keep them fixed, so that we can deform a parent object instead of the axe directly
		axe.transform.eulerAngles = originalAxeRotation;
		grip.transform.eulerAngles = originalGripRotation;
	}

	/// <summary>
	/// Called from both Awake and the Phase setter; once axe is found, repeat calls return early.
	/// </summary>
	void InitMembers() {
		if (axe != null) {
			return;
		}
		axe = transform.FindChild("axe").gameObject;
		originalAxeRotation = axe.transform.rotation.eulerAngles;
		branchesUp = transform.FindChild("branches-up").gameObject;
		branchesUp.renderer.sortingLayerName = axe.renderer.sortingLayerName;
		branchesUp.renderer.sortingOrder = axe.renderer.sortingOrder + 1;
		branchesDown = transform.FindChild("branches-down").gameObject;
		branchesDown.renderer.sortingLayerName = axe.renderer.sortingLayerName;
		branchesDown.renderer.sortingOrder = axe.renderer.sortingOrder + 1;
		grip = transform.FindChild("grip").gameObject;
		originalGripRotation = grip.transform.rotation.eulerAngles;

		SoundManager.AddFxSource(audio, "options");
	}
	
	protected virtual void OnButtonClicked(AbstractButton sender, Vector2 position) {
		_isUp = !_isUp;

		// Kills a running tween so two tweens never drive Phase at once.
		if (tweener != null && !tweener.isPaused) {
			tweener.Kill();
		}

		// play sound
		audio.Stop();
		audio.clip = _isUp ? upwardSound : downwardSound;
		audio.time = 0;
		audio.Play();

		TweenParms parms = new TweenParms()
			.Prop("Phase", _isUp ? 0 : 1)
				.Ease(EaseType.EaseOutBounce)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
				.OnComplete(OnSoundClipCompleted);
		// Tween length equals the clip length, so the motion and the sound end together; both
		// clips must be assigned.
		tweener = HOTween.To(this, audio.clip.length, parms);
	}

	void OnSoundClipCompleted() {
		if (soundClipCompleted != null) {
			soundClipCompleted(this, null);
		}
	}

	public float Phase {
		get {
			return _phase;
		}
		set {
			InitMembers();
			_phase = value;

			// Phase 0 gives 0 degrees and phase 1 gives -180 degrees about local X.
			transform.localRotation = Quaternion.Euler(-180 * _phase, 0, 0);
			// Grip scale rises linearly from 1 to 1.2 at phase 0.5, then returns to 1 at phase 1;
			// e.g. phase 0.25 and 0.75 both give 1.1.
			float gripScale = 1;
			if (_phase < 0.5f) {
				gripScale += 0.2f * _phase * 2;
			} else {
				gripScale += 0.2f - 0.2f * (_phase - 0.5f) * 2;
			}
			grip.transform.localScale = new Vector3(gripScale, gripScale, 1);

			Mesh m;
			if (_phase < 0.5f) {
				// Only upper vertices of branchesUp move: x becomes ±0.5*(1+0.4*phase), going from
				// 0.5 to 0.6 at phase 0.5.
				m = branchesUp.GetComponent<MeshFilter>().mesh;
				Vector3[] vertices = m.vertices;
				for (int i=0; i<vertices.Length; i++) {
					if (vertices[i].y > 0) {
						vertices[i].x = (vertices[i].x < 0 ? -0.5f : 0.5f) * (1 + 0.2f * _phase * 2);
					}
				}
				m.vertices = vertices;
			} else {
				m = branchesDown.GetComponent<MeshFilter>().mesh;
				Vector3[] vertices = m.vertices;
				for (int i=0; i<vertices.Length; i++) {
					if (vertices[i].y < 0) {
						// Only lower vertices of branchesDown move: x becomes
						// ±0.5*(1.2-0.4*(phase-0.5)), going from 0.6 at phase 0.5 back to 0.5 at
						// phase 1.
						vertices[i].x = (vertices[i].x < 0 ? -0.5f : 0.5f) * (1.2f - 0.2f * (_phase - 0.5f) * 2);
					}
				}
				m.vertices = vertices;
			}
		}
	}
}
