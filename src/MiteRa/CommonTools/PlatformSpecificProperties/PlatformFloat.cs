/*
 * Serializable float with a default value and per-profile override entries; it holds data only.
 */
using System;

namespace MiteRa.CommonTools.PlatformSpecificProperties
{
	
	[Serializable]
	public class PlatformFloat : AbstractPlatformSpecificProperty {
		public float defaultValue;
		public Containers.PlatformFloatValue[] profileValues;
	}
}
