/*
 * Wreck effect. Half a second after Start, it pops pooled explosions at random points within the
 * renderer bounds. Each explosion gets a random rotation and a scale of 0.25–0.5, and pops repeat
 * every 0.25–0.75 seconds. All of them return to the pool when the wreck is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

using MiteRa.CommonTools.Pools;

[RequireComponent(typeof(SpriteRenderer))]
public class DestroyedSubmarine : MonoBehaviour {
	List<GameObject> explosions = null;

	void Start () {
		explosions = new List<GameObject>();
		Invoke ("PopExplosion", 0.5f);
	}

	/// <summary>
	/// The list is null only if Start never ran, so the guard skips pool cleanup for an object
	/// destroyed before it started.
	/// </summary>
	void OnDestroy() {
		if (explosions != null) {
			GameObjectPool pool = GameObjectPool.GetInstance ("Explosion");
			foreach (GameObject e in explosions)
				pool.Deallocate (e);
		}
	}

	void PopExplosion() {
		GameObject go = GameObjectPool.GetInstance ("Explosion").Allocate(GetRandomPosition(), Quaternion.Euler(0,0,Random.Range(0, 360)));
		float scale = Random.Range (.25f, .5f);
		go.transform.localScale = new Vector3 (scale, scale, scale);
		explosions.Add (go);
		Invoke ("PopExplosion", Random.Range (.25f, .75f));
	}

	Vector3 GetRandomPosition() {
		Bounds bounds = renderer.bounds;
		return new Vector3(Random.Range (bounds.min.x, bounds.max.x), Random.Range (bounds.min.y, bounds.max.y), Random.Range(bounds.min.z, bounds.min.z));
	}
}
