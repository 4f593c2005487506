/*
 * Shows or hides the sibling SubmarineController's sonar button and control bars according to
 * three flags. It runs once at Start, and callers can run UpdateControls again after changing a
 * flag.
 */
using UnityEngine;

[RequireComponent(typeof(SubmarineController))]
public class ControlsDisplayManager : MonoBehaviour {
	public bool displayPropulsion = true;
	public bool displayDirection = true;
	public bool displaySendSonar = true;

	void Start() {
		UpdateControls ();
	}
	public void UpdateControls()
	{
		SubmarineController submarineController = this.GetComponent<SubmarineController> ();
	
		submarineController.SendButtonVisible = displaySendSonar;
		if (submarineController.sonarButton != null)
			submarineController.sonarButton.gameObject.SetActive (displaySendSonar);

		// One bar can serve as both direction and propulsion. It then stays visible if either flag
		// is set, because separate calls would let the second one override the first.
		if (submarineController.directionBar == submarineController.propulsionBar && submarineController.directionBar != null)
			submarineController.directionBar.gameObject.SetActive (displayDirection || displayPropulsion);
		else {
			if (submarineController.directionBar != null)
				submarineController.directionBar.gameObject.SetActive (displayDirection);
			if (submarineController.propulsionBar != null)
				submarineController.propulsionBar.gameObject.SetActive (displayPropulsion);
		}
	}

}
