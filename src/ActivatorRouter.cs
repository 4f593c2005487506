/*
 * Listens to one activator's Changed event and passes its on/off status to an activable, filtered
 * by the forward mode. In Awake, an Activable on the same object replaces the inspector one when
 * activateSelfIfPossible is set. The subscription is made only there, so assigning a different
 * activator later has no effect.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers.Activators;

/// <summary>
/// Filters the activator signals and pass them to the activable in parameter if some rules are met.
/// </summary>
public class ActivatorRouter : MonoBehaviour {
	public enum ForwardMode {
		ForwardAll,
		ForwardEnableOnly,
		ForwardDisableOnly,
		ForwardNone
	}

	public ForwardMode forwardMode = ForwardMode.ForwardAll;
	public BasicActivator activator = null;
	public Activable activable = null;
	public bool activateSelfIfPossible = true;

	void Awake () {
		if (activateSelfIfPossible) {
			Activable activable = GetComponent<Activable>();
			if (activable != null) {
				this.activable = activable;
			}
		}
		if (activator != null) {
			activator.Changed += OnActivatorStatusChanged;
		}
	}

	void OnActivatorStatusChanged (object sender, bool status) {
		if (activable != null && (forwardMode == ForwardMode.ForwardAll || (status && forwardMode == ForwardMode.ForwardEnableOnly) || (!status && forwardMode == ForwardMode.ForwardDisableOnly))) {
			activable.SetActive(status);
		}
	}
}
