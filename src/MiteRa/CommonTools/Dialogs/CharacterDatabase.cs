/*
 * Keeps a serialized list of characters and, when enabled, indexes it by name so GetCharacter and
 * GetCharacterImagePath can fetch a character or its image path by key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiteRa.CommonTools.Dialogs
{
	public class CharacterDatabase : ScriptableObject
	{
		public List<Character> characters;

		private Dictionary<string, Character> bakedCharacters;

		public CharacterDatabase()
		{
			characters = new List<Character>();
		}

		void OnEnable()
		{
			if (characters != null)
			{
				bakedCharacters = new Dictionary<string, Character>(characters.Count);
				foreach (Character character in characters)
				{
					// A repeated name keeps the last entry in the list.
					bakedCharacters[character.name] = character;
				}
            }
		}

		public Character GetCharacter(string key)
		{
			// Unknown keys throw instead of returning null.
			if (!bakedCharacters.ContainsKey(key))
			{
				throw new InvalidOperationException("Character unfound");
			}
			return bakedCharacters[key];
		}

		public string GetCharacterImagePath(string key, string format)
		{
			return GetCharacter(key).GetImagePath(format);
		}
	}
}
