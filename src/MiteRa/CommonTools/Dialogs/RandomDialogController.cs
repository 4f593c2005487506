using System;
#if UNITY_5
using UnityEngine.UI;
#else
using UnityEngine;
#endif

namespace MiteRa.CommonTools.Dialogs
{
	/// <summary>
	/// Special controller to display dialogs randomly. You have to
	/// set as many dialogs as the count between start and end exclusive index
	/// constraints. They all have to begin with the same base key. The
	/// controller will automatically add numbers to complete the full key.
	/// Example: "restaurant_scene_";
	/// Then you should set dialog1, dialog2, dialog3 with the corresponding entries
	/// </summary>
	public class RandomDialogController : DialogController
	{
		public string baseKey;
		public int startInclusiveIndex;
		public int endExclusiveIndex;

		protected override string DialogKey
		{
			get
			{
				int index = UnityEngine.Random.Range(startInclusiveIndex, endExclusiveIndex);
				return string.Format("{0}{1}", baseKey, index);
			}
		}
	}
}
