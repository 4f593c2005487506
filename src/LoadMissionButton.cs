/*
 * Loads the mission like its base, then starts a random music track and sends a select_level event
 * with the level name.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Tracking;

public class LoadMissionButton : LoadLevelButton
{
	protected override void OnButtonClicked (AbstractButton button, Vector2 position)
	{
		base.OnButtonClicked (button, position);

		MusicProducer.PlayRandom();

		// track an event
		GoogleAnalytics.SendEvent("ui_action", "select_level", levelName);
	}
}
