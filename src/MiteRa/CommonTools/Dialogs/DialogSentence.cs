using MiteRa.CommonTools.Localization;
using System;
#if UNITY_5
using UnityEngine.UI;
#else
using UnityEngine;
#endif

namespace MiteRa.CommonTools.Dialogs
{
	[Serializable]
	public class DialogSentence
	{
		public string character;
		public string textKey;
		public string text;
		public DialogCharacterPosition characterPosition;

		public string GetText()
		{
			if (textKey != String.Empty)
			{
				return L10n.GetText(textKey);
			}
			return text;
		}
	}
}
