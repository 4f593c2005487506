/*
 * Keeps a serialized list of dialogs and, when enabled, indexes it by key so GetDialog can fetch
 * one directly, throwing for any key not in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiteRa.CommonTools.Dialogs
{
	public class DialogDatabase : ScriptableObject
	{
		public List<Dialog> dialogs;

		private Dictionary<string, Dialog> bakedDialogs;

		public DialogDatabase()
		{
			dialogs = new List<Dialog>();
		}

		void OnEnable()
		{
			if (dialogs != null)
			{
				bakedDialogs = new Dictionary<string, Dialog>(dialogs.Count);
				foreach (Dialog dialog in dialogs)
				{
					// A repeated key keeps the last dialog in the list.
					bakedDialogs[dialog.key] = dialog;
				}
			}
		}

		public Dialog GetDialog(string key)
		{
			if (!bakedDialogs.ContainsKey(key))
			{
				throw new InvalidOperationException("Dialog unfound");
			}
			return bakedDialogs[key];
		}
	}
}
