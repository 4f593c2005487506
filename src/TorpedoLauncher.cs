/*
 * Launcher that moves along a FollowPath. Each SetActive call fires one torpedo from the pool at
 * the launcher's pose with the configured speed. Touching the submarine halts the path, and losing
 * contact schedules the path to resume after stopDelay seconds.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers.Activators;
using MiteRa.CommonTools.Pools;
using MiteRa.CommonTools.Tracking;

public class TorpedoLauncher : Activable { // Base type should be PostponingActivable but we send one at launch and that's all

	public float torpedoSpeed = 500f;
	public float stopDelay = 3f;

	/// <summary>
	/// The active flag is ignored: true or false, every call launches one torpedo.
	/// </summary>
	public override void SetActive(bool active) {
		GoogleAnalytics.SendEvent("game_event", "torpedo_launched", null);
		GameObject obj = GameObjectPool
							.GetInstance("Torpedo")
								.Allocate(transform.position, transform.rotation);
		Torpedo torpedo = obj.GetComponent<Torpedo>();
		torpedo.speed = torpedoSpeed;
	}

	void OnCollisionEnter2D(Collision2D coll) {
		SubmarineController sub = coll.gameObject.GetComponent<SubmarineController>();
		if (sub != null) {
			GetComponent<FollowPath>().SetActive(false);
		}
	}

	void OnCollisionExit2D(Collision2D coll) {
		// Keep stopping on contact extention
		CancelInvoke();
		Invoke("RestartMovement", stopDelay);		
	}

	void RestartMovement() {
		GetComponent<FollowPath>().SetActive(true);
	}

}
