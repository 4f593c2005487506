using System;

#if UNITY_5
using UnityEngine.UI;
#else
using UnityEngine;
#endif

namespace MiteRa.CommonTools.Dialogs
{
	[Serializable]
	public class CharacterImage
	{
		public string format;
		public string path;
	}
}
