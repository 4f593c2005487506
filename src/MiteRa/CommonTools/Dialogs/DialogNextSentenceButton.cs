/*
 * Button whose every click tells its DialogController to leave the current sentence and show the
 * next, animated unless the animated field is false.
 */
using MiteRa.CommonTools.Controllers;
using UnityEngine;

namespace MiteRa.CommonTools.Dialogs
{
	public class DialogNextSentenceButton : AbstractButton
	{
		public DialogController dialogController;
		public bool animated = true;

		protected override void Awake()
		{
			base.Awake();
			this.Clicked += new ButtonEventHandler(this.OnButtonClicked);
		}

		private void OnButtonClicked(AbstractButton sender, Vector2 position)
		{
			this.dialogController.ExitsSentenceAndGoNext(this.animated);
		}
	}
}
