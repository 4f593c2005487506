using System;
using System.Collections.Generic;

#if UNITY_5
using UnityEngine.UI;
#else
using UnityEngine;
#endif

namespace MiteRa.CommonTools.Dialogs
{
	[Serializable]
	public class Dialog
	{
		public string key;
		public string defaultCharacter;
		public List<DialogSentence> sentences;

		public string GetCharacter(int i)
		{
			DialogSentence sentence = sentences[i];
			return sentence.character == String.Empty ? defaultCharacter : sentence.character;
		}

		public DialogCharacterPosition GetCharacterPosition(int i)
		{
			return sentences[i].characterPosition;
		}

		public string GetSentenceText(int i)
		{
			return sentences[i].GetText();
		}

		public string GetSentenceCharacter(int i)
		{
			DialogSentence sentence = sentences[i];
			if (sentence.character != String.Empty)
			{
				return sentence.character;
			}
			return defaultCharacter;
		}

		public int Count
		{
			get
			{
				return sentences.Count;
			}
		}
	}
}
