/*
 * Sets this activator active while one chosen object is inside its trigger, and inactive when it
 * leaves. It handles both 2D and 3D physics and ignores every other object.
 */
using UnityEngine;

using MiteRa.CommonTools.Controllers.Activators;

public class ActivatorTrigger : BasicActivator {
	public GameObject triggerObject;

	void Awake () {
		bool hasTrigger = false;
		Collider[] colliders = GetComponents<Collider>();
		foreach (Collider col in colliders) {
			hasTrigger = hasTrigger || col.isTrigger;
		}
		Collider2D[] colliders2d = GetComponents<Collider2D>();
		foreach (Collider2D col in colliders2d) {
			hasTrigger = hasTrigger || col.isTrigger;
		}
		// Only debug builds run this check, and it looks at both 3D and 2D colliders on this
		// object.
		if (Debug.isDebugBuild && !hasTrigger) {
			Debug.LogError("" + this.GetType().FullName + "/" + this.name + " : No trigger found !");
		}
	}
	
	void OnTriggerEnter2D (Collider2D other) {
		_OnTriggerEnter(other);
	}
	
	void OnTriggerExit2D (Collider2D other) {
		_OnTriggerExit(other);
	}
	
	void OnTriggerEnter (Collider other) {
		_OnTriggerEnter(other);
	}
	
	void OnTriggerExit (Collider other) {
		_OnTriggerExit(other);
	}
	void _OnTriggerEnter (Component other) {
		// Compares the exact GameObject, so a collider on a child of triggerObject does not count.
		if (other.gameObject == triggerObject) {
			Active = true;
		}
	}
	void _OnTriggerExit (Component other) {
		if (other.gameObject == triggerObject) {
			Active = false;
		}
	}

	void OnDrawGizmos () {
		// Drawn in local space, so the translucent unit square shows the object's position,
		// rotation and scale.
		Gizmos.color = new Color(1f, 0, 0, .25f);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(Vector3.zero, new Vector3(1, 1, 0));
	}
}
