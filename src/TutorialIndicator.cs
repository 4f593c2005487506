/*
 * Tutorial marker that hides itself in Awake and is then shown or hidden through SetActive. Its
 * arrow is turned about z to point toward the side named by pointsToward.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers.Activators;

public class TutorialIndicator : Activable {
	
	public Transform arrow;
	public TextAnchor pointsToward = TextAnchor.LowerCenter;

	protected virtual void Awake() {
		gameObject.SetActive(false);
		float rotation = 0;
		// Angles are degrees counter-clockwise from pointing right, e.g. LowerLeft gives -135;
		// MiddleCenter and MiddleRight keep 0.
		switch (pointsToward) {
		case TextAnchor.LowerLeft:
			rotation = -135;
			break;
		case TextAnchor.LowerCenter:
			rotation = -90;
			break;
		case TextAnchor.LowerRight:
			rotation = -45;
			break;
		case TextAnchor.MiddleLeft:
			rotation = 180;
			break;
		case TextAnchor.UpperLeft:
			rotation = 135;
			break;
		case TextAnchor.UpperCenter:
			rotation = 90;
			break;
		case TextAnchor.UpperRight:
			rotation = 45;
			break;
		}
		arrow.localRotation = Quaternion.Euler(0, 0, rotation);
	}

	public override void SetActive (bool active) {
		gameObject.SetActive(active);
	}

}
