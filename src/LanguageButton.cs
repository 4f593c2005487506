/*
 * Toggles between two languages on click. Each click sends the new choice to L10n, tweens the
 * button's rotation over one second (0 degrees for left, -90 for right) and plays the sound for
 * that direction. Setting Language snaps the rotation with no tween or sound.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Localization;

/// <summary>
/// Small helper button to let user change language.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class LanguageButton : AbstractButton {
	public string leftLanguage = "default";
	public string rightLanguage = "fr";

	private Holoville.HOTween.Tweener tweener;
	public AudioClip toRightSound, toLeftSound;

	private bool isLeft = true;
	public string Language {
		get { return isLeft ? leftLanguage : rightLanguage; }
		set {
			// Any value other than leftLanguage selects the right side.
			isLeft = value == leftLanguage;
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, isLeft ? 0 : -90));
		}
	}

	# region Unity events
	protected override void Awake () {
		base.Awake();
		Clicked += OnButtonClicked;
		SoundManager.AddFxSource(audio, "options");
	}
	#endregion

	#region Events
	private void OnButtonClicked (AbstractButton button, Vector2 position) {
		isLeft = !isLeft;
		L10n.Language = Language;

		// Killing an active tween keeps two tweens from driving localRotation at once.
		if (tweener != null && !tweener.isPaused) {
			tweener.Kill();
		}

		Holoville.HOTween.TweenParms tweenParms = new Holoville.HOTween.TweenParms();
		tweenParms.Prop("localRotation", Quaternion.Euler(new Vector3(0, 0, isLeft ? 0 : -90)));
		tweenParms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
		tweenParms.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
		tweener = Holoville.HOTween.HOTween.To(transform, 1, tweenParms);

		audio.Stop();
		audio.clip = isLeft ? toLeftSound : toRightSound;
		audio.time = 0;
		audio.Play();
	}
	#endregion
}
