/*
 * Reveals hidden, not yet found sonar emitters at once when they enter this trigger.
 */
using UnityEngine;

public class WorldVisibilityChecker : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D other) {
		var sonar = other.GetComponent<SonarEmitter> ();
		if (sonar != null && sonar.hiddenAtStart && !sonar.Found) {
			sonar.RevealImmediately (false);
		}
	}
}
