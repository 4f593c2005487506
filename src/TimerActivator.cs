/*
 * Switches its Active state on and off on a timer: each entry of intervals is a duration in
 * seconds, and when it runs out Active flips and the next entry starts. After the last entry the
 * index wraps to 0, or, when looping is off, the component disables itself without a final flip.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers.Activators;
using System.Collections.Generic;

public class TimerActivator : BasicActivator {

	public bool activeAtStart = true;
	public List<float> intervals;
	public bool looping = true;
	public bool displayIcon;
	private float currentTimeInInterval;
	private int currentInterval;

	bool HasIntervals()  {
		return intervals != null && intervals.Count > 0;
	}

	void Awake() {
		currentInterval = 0;
		currentTimeInInterval = 0f;
	}

	void Start() {
		Active = activeAtStart;
	}

	void Update() {
		if (HasIntervals()) {
			// Overshoot carries over, e.g. intervals [1, 2], 0.9 s elapsed and a 0.2 s frame: 1.1
			// > 1, so 0.1 s starts interval 1. At most one interval ends per frame.
			if (currentTimeInInterval + Time.deltaTime > intervals[currentInterval]) {
				currentTimeInInterval = currentTimeInInterval + Time.deltaTime - intervals[currentInterval];
				++currentInterval;
				if (currentInterval >= intervals.Count) {
					currentInterval = 0;
					if (!looping) {
						enabled = false;
						return;
					}
				}
				Active = !Active;
			}
			else {
				currentTimeInInterval += Time.deltaTime;
			}
		}
	}

	void OnDrawGizmos() {
		if (displayIcon) {
			Gizmos.DrawIcon(transform.position, "clock_red.png", false);
		}
	}

}
