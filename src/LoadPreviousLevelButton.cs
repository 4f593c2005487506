/*
 * Goes back to GameManager.PreviousScene when it is set, otherwise to levelName.
 */
using System;
using UnityEngine;
using MiteRa.CommonTools.Controllers;

public class LoadPreviousLevelButton : LoadLevelButton
{
	/// <summary>
	/// Not serialized, so it is set only at runtime; while it is true, clicks do nothing.
	/// </summary>
	[NonSerialized]
	public bool pauseMode = false;

	protected override void OnButtonClicked(AbstractButton button, Vector2 position) {
		if (pauseMode) {
			return;
		} else if (GameManager.PreviousScene != string.Empty) {
			LoadLevel(GameManager.PreviousScene);
		} else {
			base.OnButtonClicked(button, position);
		}
	}
}
