/*
 * Serializable pair of a profile key and its float, listed in PlatformFloat.profileValues.
 */
using System;

namespace MiteRa.CommonTools.PlatformSpecificProperties.Containers
{
	
	[Serializable]
	public class PlatformFloatValue {
		public string profileKey;
		public float profileValue;
	}
}
