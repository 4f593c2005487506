using UnityEngine;
using MiteRa.CommonTools.Controllers;

[RequireComponent(typeof(AbstractButton))]
public class ButtonEmphasizer : MonoBehaviour {
	public float factor = 1.25f;
	private Vector3 originalScale;

	void Awake () {
		originalScale = transform.localScale;
		AbstractButton ab = GetComponent<AbstractButton>();
		ab.InputDown += OnDown;
		ab.InputUp += OnUp;
		// Leaving the button counts as a release, so it doesn't stay enlarged.
		ab.Exit += OnUp;
	}

	void OnDown (AbstractButton sender, Vector2 position) {
		// Scales from the scale saved in Awake, so repeated downs without an up don't keep growing;
		// OnUp goes back to that scale.
		transform.localScale = originalScale * factor;
	}
	void OnUp (AbstractButton sender, Vector2 position) {
		transform.localScale = originalScale;
	}
}
