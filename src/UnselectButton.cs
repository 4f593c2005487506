/*
 * Button that is shown only while one of the listed world buttons is selected. Update finds the
 * first selected one, remembers it and sets the visibility; a click simulates a click on the
 * remembered button and forgets it.
 */
using UnityEngine;
using System.Collections.Generic;
using MiteRa.CommonTools.Controllers;

public class UnselectButton : AbstractButton {

	public List<SelectWorldButton> worldButtons;
	private SelectWorldButton selectedWorldButton;

	protected override void Awake() {
		base.Awake();
		EnableVisualComponent (true);
		Clicked += OnButtonClicked;
	}

	void Update() {
		bool aWorldIsSelected = false;
		if (worldButtons != null && worldButtons.Count > 0) {
			foreach (SelectWorldButton button in worldButtons) {
				if (button.isSelected) {
					if (button != selectedWorldButton) {
						selectedWorldButton = button;
					}
					aWorldIsSelected = true;
					break;
				}
			}
		}
		EnableVisualComponent(aWorldIsSelected);
	}

	private void OnButtonClicked (AbstractButton button, Vector2 position) {
		// Relies on Update having seen a selected button; the button is only visible in that case.
		selectedWorldButton.SimulateClick();
		selectedWorldButton = null;
	}

	/// <summary>
	/// GUIElement mode toggles the GUIElement component; otherwise the renderer is toggled, and
	/// nothing changes when there is none.
	/// </summary>
	void EnableVisualComponent(bool enable) {
		if (mode == Mode.GUIElement) {
			GetComponent<GUIElement>().enabled = enable;
		}
		else if (renderer != null) {
			renderer.enabled = enable;
		}
	}

}
