/*
 * Loads levelName on click, either additively into the current scene or through the library's
 * LoadingManager.SceneToLoad. LoadLevel is shared with subclasses: it ignores an empty name and
 * sends an analytics event when going to "WorldSelect".
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Tracking;

public class LoadLevelButton : AbstractButton
{
	public string levelName;
	public bool additive = false;

	protected override void Awake() {
		base.Awake();
		Clicked += OnButtonClicked;
	}

	protected virtual void OnButtonClicked(AbstractButton button, Vector2 position) {
		LoadLevel(levelName);
	}

	protected void LoadLevel(string name) {
		if (name != string.Empty) {
			if (name == "WorldSelect") {
				GoogleAnalytics.SendEvent("ui_action", "back_to_level_selection");
			}
			if (additive) {
				Application.LoadLevelAdditive(name);
			} else {
				MiteRa.CommonTools.SceneTools.LoadingManager.SceneToLoad = name;
			}
		}
	}
}
