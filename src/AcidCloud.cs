/*
 * Damages a submarine while it stays in this cloud's 2D trigger: one hit on entry, then one every
 * second until it leaves.
 */
using UnityEngine;

public class AcidCloud : EnemyGeneratedCloud {
	protected override void Awake ()
	{
		base.Awake ();
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (ColliderIsSubmarine(other)) {
			PushDamagesPerSecond();
			InvokeRepeating("PushDamagesPerSecond", 1, 1);
		}
	}

	void OnTriggerExit2D (Collider2D other) {
		if (ColliderIsSubmarine(other)) {
			// Cancels every repeating call on this component.
			CancelInvoke();
		}
	}

	private bool ColliderIsSubmarine (Collider2D coll) {
		return coll.GetComponent<SubmarineController>() != null;
	}

	private void PushDamagesPerSecond () {
		PushDamages(DirectDamageCount, true);
	}
}
