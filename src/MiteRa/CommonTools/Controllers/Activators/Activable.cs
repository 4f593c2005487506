/*
 * Abstract component base; each subclass decides what SetActive(bool) switches.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Controllers.Activators
{
	public abstract class Activable : MonoBehaviour
	{
		public abstract void SetActive (bool active);
	}
}
