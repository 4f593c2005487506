/*
 * Empty abstract base component for debug dummies such as DummyPoint.
 */
using UnityEngine;

namespace MiteRa.CommonTools.DebugTools.Dummies
{
	abstract public class DummyBase : MonoBehaviour
	{
	}
}
