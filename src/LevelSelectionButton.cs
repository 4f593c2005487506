/*
 * Before the first world is complete, a click loads firstPlayLevelName instead of running the
 * PlayButton action.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;

public class LevelSelectionButton : PlayButton
{
	public string firstPlayLevelName;

	protected override void OnButtonClicked (AbstractButton button, Vector2 position) {
		if (IsFirstWorldComplete) {
			base.OnButtonClicked (button, position);
		} else {
			LoadLevel(firstPlayLevelName);
		}
	}
}
