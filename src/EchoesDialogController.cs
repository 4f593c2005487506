/*
 * Pairs one TogglePause call at Start with another at the last sentence, and makes neither call
 * when the game was already paused.
 */
using UnityEngine;

using MiteRa.CommonTools.Dialogs;

public class EchoesDialogController : DialogController
{
	private bool gameWasPaused;

	protected override void Start()
	{
		gameWasPaused = GameManager.Paused;
		if (!gameWasPaused)
			GameManager.TogglePause (false);

		base.Start ();
	}

	protected override void OnLastSentence()
	{
		if (!gameWasPaused)
			GameManager.TogglePause (false);
	}
}
