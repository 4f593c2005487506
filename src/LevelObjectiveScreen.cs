/*
 * Shows the level's main objective as a timed overlay. Start builds three children at runtime: a
 * translucent, clickable full-screen background and the mission and objective texts. It then calls
 * GameManager.TogglePause. One time-scale-independent sequence fades them in over 0.5 s, holds for
 * duration, and fades them out. On completion it restores input on all layers, calls TogglePause
 * again, activates any BasicActivator on this object and destroys it. A click skips ahead to the
 * fade-out, and with no main objective the object destroys itself at once, without pausing.
 */
using UnityEngine;
using MiteRa.CommonTools;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Controllers.Activators;
using MiteRa.CommonTools.Tracking;
using Holoville.HOTween;

public class LevelObjectiveScreen : Activable
{
	/// <summary>
	/// Seconds the overlay stays fully shown between the 0.5 s fade-in and the fade-out.
	/// </summary>
	public float duration = 3;
	GUITexture backgroundGUITexture;
	GUIText missionText;
	GUIText objectiveText;
	Sequence seq;

	/// <summary>
	/// Shared by all instances; -1 means the Dialogs layer has not been looked up yet.
	/// </summary>
	static int layerIndex = -1;
	
	void Start() {
		// track an event
		GoogleAnalytics.SendEvent("ui_event", "objective_screen_displayed");

		if (layerIndex < 0) {
			layerIndex = LayerMask.NameToLayer("Dialogs");
		}
		// While the overlay is up, only buttons on the Dialogs layer take input. The completion
		// callback, or the early return below, restores all layers.
		AbstractButton.activeButtonLayers = 1 << layerIndex;

		GameManager g = FindObjectOfType<GameManager>();
		// Assumes a GameManager exists in the scene; it supplies both the objective and the
		// mission text.
		LevelObjective objective = g.LevelMainObjective;
		if (objective == null) {
			AbstractButton.activeButtonLayers = -1;
			Destroy(gameObject);
			return;
		}

		// pause the game
		GameManager.TogglePause(false);

		transform.localPosition = Vector3.zero;
		// The callback gets this object as parms[0], passed after the delegate.
		seq = new Sequence(new SequenceParms().UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete( delegate (TweenEvent data){
			GoogleAnalytics.SendEvent("ui_event", "objective_screen_hidden");

			AbstractButton.activeButtonLayers = -1;
			// unpause the game
			GameManager.TogglePause(false);

			GameObject go = data.parms[0] as GameObject;
			BasicActivator activator = go.GetComponent<BasicActivator>();
			if (activator != null) {
				activator.Active = true;
			}
			Destroy(go);
		}, gameObject));
		
		GameObject child = new GameObject();
		child.layer = gameObject.layer;
		child.transform.localPosition = new Vector3(0, 0, 999);
		// Zero x and y scale leave the GUITexture's size to pixelInset alone.
		child.transform.localScale = Vector3.forward;
		child.transform.parent = transform;
		backgroundGUITexture = child.AddComponent<GUITexture>();
		AutoAnchor autoAnchor = child.AddComponent<AutoAnchor>();
		autoAnchor.anchor = TextAnchor.LowerLeft;
		autoAnchor.offsetFromAnchor = Vector2.zero;
		autoAnchor.is2D = false;
		// A 1x1 white texture, so the color below sets the overlay to black at 37.5% alpha.
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, Color.white);
		texture.Apply();
		backgroundGUITexture.texture = texture;
		backgroundGUITexture.color = new Color(0f, 0f, 0f, 0.375f);
		backgroundGUITexture.pixelInset = new Rect(0, 0, Camera.main.orthographicSize * 2 * Camera.main.aspect, Camera.main.orthographicSize * 2);
		child.AddComponent<ScreenResolutionAdapter>();
		var button = child.AddComponent<AbstractButton>();
		button.Clicked += OnScreenClicked;

		child = new GameObject();
		// GUIText positions are in viewport fractions: horizontally centred, 80% up the screen.
		child.transform.localPosition = new Vector3(0.5f, 0.8f, 1000);
		child.transform.localScale = Vector3.forward;
		child.transform.parent = transform;
		missionText = child.AddComponent<GUIText>();
		missionText.font = (Font)Resources.Load("ARBONNIE", typeof(Font));
		missionText.fontSize = 36;
		missionText.alignment = TextAlignment.Center;
		missionText.anchor = TextAnchor.UpperCenter;
		missionText.color = Color.white;
		missionText.text = g.MissionText;
		child.AddComponent<ScreenResolutionAdapter>();

		// HACK: add this additional space to ensure levels use only 1 line for their objectives
		string objectiveMessage = L10n.GetText("obj_mission", null) + "\n\n" + objective.GetMessage(g);

		child = new GameObject();
		child.transform.localPosition = new Vector3(0.5f, 0.4f, 1000);
		child.transform.localScale = Vector3.forward;
		child.transform.parent = transform;
		objectiveText = child.AddComponent<GUIText>();
		objectiveText.font = (Font)Resources.Load("ARBONNIE", typeof(Font));
		objectiveText.fontSize = 48;
		objectiveText.alignment = TextAlignment.Center;
		objectiveText.anchor = TextAnchor.MiddleCenter;
		objectiveText.color = Color.white;
		objectiveText.text = objectiveMessage;
		child.AddComponent<ScreenResolutionAdapter>();

		// The From tweens start each element transparent and fade it to its current color: the
		// background from 0 to 0.5 s, and the texts from 0.25 to 0.5 s.
		TweenParms parms = new TweenParms().Prop("color", Color.clear).Ease(EaseType.EaseInCubic);
		seq.Insert(0, HOTween.From(backgroundGUITexture, 0.5f, parms));
		parms = new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.EaseInCubic);
		seq.Insert(0.25f, HOTween.From(missionText, 0.25f, parms));
		parms = new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.EaseInCubic);
		seq.Insert(0.25f, HOTween.From(objectiveText, 0.25f, parms));

		// All fade-outs start at 0.5+duration; with the default 3 that is 3.5 s, and the
		// background finishes last at 4.0 s, which ends the sequence.
		parms = new TweenParms().Prop("color", Color.clear).Ease(EaseType.EaseOutCubic);
		seq.Insert(0.5f+duration, HOTween.To(backgroundGUITexture, 0.5f, parms));
		parms = new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.EaseOutCubic);
		seq.Insert(0.5f+duration, HOTween.To(missionText, 0.25f, parms));
		parms = new TweenParms().Prop("color", new Color(1, 1, 1, 0)).Ease(EaseType.EaseOutCubic);
		seq.Insert(0.5f+duration, HOTween.To(objectiveText, 0.25f, parms));

		seq.Play();
	}

	/// <summary>
	/// Disables the background button so later clicks are ignored. A click during the fade-in or
	/// hold sends the elapsed time in ms (a click at 1.2 s sends 1200) and jumps to the fade-out. A
	/// click during the fade-out changes nothing.
	/// </summary>
	void OnScreenClicked (AbstractButton sender, UnityEngine.Vector2 position) {
		if (sender != null) {
			sender.enabled = false;
		}

		if (seq.position < 0.5f + duration) {
			GoogleAnalytics.SendEventWithNumericValue("ui_action", "objecive_screen_clicked", "time_ms", (int)(seq.position * 1000));
			seq.GoToAndPlay(0.5f+duration);
		}
	}
	
	/// <summary>
	/// Only enables; a false request is ignored.
	/// </summary>
	public override void SetActive(bool active) {
		if (active) {
			enabled = true;
		}
	}
}
