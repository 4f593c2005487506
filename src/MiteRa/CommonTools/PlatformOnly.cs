/*
 * Destroys its object at Awake unless the platforms mask includes the current platform.
 */
using System;
using UnityEngine;

namespace MiteRa.CommonTools
{
	[AddComponentMenu("MiteRa/Common Tools/Platform Only")]
	public class PlatformOnly : MonoBehaviour {
		public RuntimePlatform platforms;
		
		private static string[] runtimePlatformNames;

		private void Awake() {
			if (runtimePlatformNames == null)
				runtimePlatformNames = Enum.GetNames(typeof(RuntimePlatform));
			// The bit is the platform's position among the enum names, not its numeric value: name
			// index 3 gives 8.
			int check = (1 << Array.IndexOf(runtimePlatformNames, Application.platform.ToString()));
			int entry = (int) this.platforms;
			
			if ((entry & check) == 0)
				DestroyImmediate(this.gameObject);
		}
	}
}
