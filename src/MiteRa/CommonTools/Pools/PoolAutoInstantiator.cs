/*
 * Instantiates each GameObjectPool prefab under Resources/Pools, so each one registers itself by
 * key.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Pools
{
	public class PoolAutoInstantiator : MonoBehaviour {
		private void Awake() {
			GameObjectPool[] pools = Resources.LoadAll<GameObjectPool>("Pools");
			
			foreach (GameObjectPool pool in pools)
				Instantiate(pool);
		}
	}
}
