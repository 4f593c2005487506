/*
 * Destroys its GameObject on Awake outside debug builds; subclasses can override ShouldDestroy to
 * change the rule.
 */
using UnityEngine;

namespace MiteRa.CommonTools
{
	public class DebugOnly : MonoBehaviour
	{
		virtual protected bool ShouldDestroy ()
		{
			return !Debug.isDebugBuild;
		}

		virtual protected void Awake ()
		{
			if (ShouldDestroy ())
			{
				Destroy (gameObject);
			}
		}
	}
}
