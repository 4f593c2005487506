/*
 * Turns two held buttons into a control-bar position: +1 while only forward is held, -1 while only
 * backward is held, and 0 when neither or both are held. Press and release events set and clear a
 * flag for each button.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;

public class TwoButtonControlBar : AbstractControlBar {

	public AbstractButton forwardButton;
	private bool pushingForward;
	public AbstractButton backwardButton;
	private bool pushingBackward;

	void Awake() {
		if (forwardButton != null) {
			forwardButton.InputDown += OnButtonDown;
			forwardButton.InputUp += OnButtonUp;
			// Releasing outside the button also clears the flag, so a drag off the button does not
			// leave it stuck pressed.
			forwardButton.InputUpOutside += OnButtonUp;
		}
		if (backwardButton != null) {
			backwardButton.InputDown += OnButtonDown;
			backwardButton.InputUp += OnButtonUp;
			backwardButton.InputUpOutside += OnButtonUp;
		}
	}

	public override void Reset() {
		pushingForward = pushingBackward = false;
		if (forwardButton != null) {
			forwardButton.Reset();
		}
		if (backwardButton != null) {
			backwardButton.Reset();
		}
	}

	public override float Position { 
		get {
			float position = 0;
			if (pushingForward) {
				position += 1;
			}
			if (pushingBackward) {
				position -= 1;
			}
			return position;
		}
	}

	/// <summary>
	/// Any sender other than forwardButton counts as the backward button.
	/// </summary>
	private void OnButtonDown(AbstractButton sender, Vector2 position) {
		if (sender == forwardButton) {
			pushingForward = true;
		}
		else {
			pushingBackward = true;
		}
	}

	private void OnButtonUp(AbstractButton sender, Vector2 position) {
		if (sender == forwardButton) {
			pushingForward = false;
		}
		else {
			pushingBackward = false;
		}
	}

}
