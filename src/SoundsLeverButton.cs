/*
 * Lever that stores the sound-effects option when its sound clip finishes, with the up position
 * meaning muted. It also sends the new enabled state to analytics.
 */
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Tracking;
using UnityEngine;

public class SoundsLeverButton : LeverButton {
	protected override void Awake () {
		base.Awake();
		
		this.soundClipCompleted += (object sender, System.EventArgs e) => {
			SoundManager.FxMutedOptions = this.IsUp;
			GoogleAnalytics.SendEventWithBooleanValue("ui_action", "set_sounds_option", "enabled", !this.IsUp);
		};
	}

	protected override void OnButtonClicked (AbstractButton sender, Vector2 position) {
		if(this.IsUp) {
			// Temporary allow sounds on option.
			SoundManager.SetFxGroupMute("options", false, false);
		}
		base.OnButtonClicked(sender, position);
	}
}
