/*
 * Stores the lever's up state as the music-muted option and sends analytics the enabled state, its
 * inverse.
 */
using UnityEngine;
using MiteRa.CommonTools.Tracking;

public class MusicLeverButton : LeverButton
{
	protected override void OnButtonClicked(MiteRa.CommonTools.Controllers.AbstractButton sender, Vector2 position)
	{
		base.OnButtonClicked(sender, position);
		
		SoundManager.MusicMutedOptions = this.IsUp;
		GoogleAnalytics.SendEventWithBooleanValue("ui_action", "set_music_option", "enabled", !this.IsUp);
	}
}
