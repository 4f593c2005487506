/*
 * Button that, once Awake has subscribed to its own Clicked event, loads the scene named in
 * levelName, additively when additive is set.
 */
using System;
using MiteRa.CommonTools.Controllers;
using UnityEngine;

namespace MiteRa.CommonTools.Controllers.Buttons
{
	public class LoadLevelButton : AbstractButton
	{
		public string levelName;
		public bool additive;

		protected override void Awake()
		{
			base.Awake();
			Clicked += OnButtonClicked;
		}
		
		protected virtual void OnButtonClicked(AbstractButton button, Vector2 position)
		{
			LoadLevel(levelName);
		}
		
		protected void LoadLevel(String name)
		{
			// An empty name loads nothing.
			if (name != string.Empty)
			{
				if (additive)
				{
					Application.LoadLevelAdditive(name);
				}
				else
				{
					Application.LoadLevel(name);
				}
			}
		}
	}
}
