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
	public class Character
	{
		public string name;
		public List<CharacterImage> images;

		public string GetImagePath(string format)
		{
			foreach (CharacterImage img in images)
			{
				if (img.format == format)
				{
					return img.path;
				}
			}
			throw new InvalidOperationException("Character image type unfound");
		}
	}
}
