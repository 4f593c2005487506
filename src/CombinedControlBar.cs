/*
 * Turns a dragged button's offset from the bar's center into separate propulsion and direction
 * values. Distance sets thrust, scaled between directionOnlyRadius and radius. The angle against a
 * wheel that copies the submarine's rotation sets steering. Dragging into the rear sector reverses
 * thrust and gives no steering. While dragged, the button is clamped to radius, and it returns to
 * center when the drag stops.
 */
using UnityEngine;

using MiteRa.CommonTools.Controllers;

public class CombinedControlBar : AbstractControlBar {
	private SubmarineController submarine;
	public Transform directionWheel;
	public AbstractButton controlButton;

	public float rearAngleOuverture = 45f;
	public float directionMaxPowerAngle = 30f;
	public float radius = 120f;
	public float directionOnlyRadius = 60f;

	private static Material vertexColorMaterial = null;
	
	void Awake () {
		if (vertexColorMaterial == null) {
			vertexColorMaterial = new Material(Shader.Find("MiteRa/Vertex Color"));
		}

		submarine = FindObjectOfType(typeof(SubmarineController)) as SubmarineController;
		controlButton.InputMove += OnControlButtonMove;
		controlButton.DragStart += OnControlButtonStartedMoving;
		controlButton.DragStop += ResetControlButtonPosition;
	}

	void Update () {
		if (submarine != null) {
			directionWheel.localRotation = submarine.transform.localRotation;
		}
	}

	void OnControlButtonStartedMoving (AbstractButton sender, Vector2 position) {
		TutorialIndicator ti = FindObjectOfType(typeof(TutorialIndicator)) as TutorialIndicator;
		if (ti != null) {
			Destroy(ti.gameObject);
		}
	}

	void OnControlButtonMove (AbstractButton sender, Vector2 position) {
		if (controlButton.isDragged && ControlButtonDistance > radius) {
			controlButton.transform.localPosition = controlButton.transform.localPosition.normalized * radius;
		}
	}

	void ResetControlButtonPosition (AbstractButton sender = null, Vector2 position = default(Vector2)) {
		controlButton.transform.localPosition = Vector3.zero;
	}

	public override void Reset () {
		controlButton.Reset();
		ResetControlButtonPosition();
	}

	private bool InRearAngle {
		get {
			// The rear sector is centered on 180°. With a 45° opening, angles beyond 157.5° on
			// either side count.
			return controlButton.isDragged && Mathf.Abs (ControlButtonDirectionWheelAngle) > 180f - rearAngleOuverture / 2f;
		}
	}

	public override float Position {
		get {
			Debug.LogWarning("CombinedControlBar does not support the position property.");
			return 0;
		}
	}

	public override float Propulsion {
		get {
			if (controlButton.isDragged) {
				float dist = ControlButtonDistance;
				if (InRearAngle) {
					if (dist > radius) {
						return -1f;
					}
					else {
						// Reverse thrust has no dead zone. Example: at half the radius it gives
						// -0.5.
						return -(dist / radius);
					}
				}
				else {
					if (dist > radius) {
						return 1f;
					}
					else if (dist < directionOnlyRadius) {
						return 0f;
					}
					else {
						// Example: with radius 120 and directionOnlyRadius 60, a distance of 90
						// gives 0.5.
						return (dist - directionOnlyRadius) / (radius - directionOnlyRadius);
					}
				}
			}
			return 0;
		}
	}

	public override float Direction {
		get {
			if (controlButton.isDragged && !InRearAngle) {
				// Negated, so a button above the wheel's x axis steers negative. Example: 15° with
				// a 30° maximum gives -0.5.
				float angle = -ControlButtonDirectionWheelAngle;
				if (Mathf.Approximately(angle, 0f)) {
					return 0f;
				}
				else if (Mathf.Abs(angle) > directionMaxPowerAngle) {
					return angle < 0f ? -1f : 1f;
				}
				else {
					return angle / directionMaxPowerAngle;
				}
			}
			return 0;
		}
	}
	
	private float ControlButtonDistance {
		get {
			// Measured in this bar's local space, so radius and directionOnlyRadius are in local
			// units.
			return Vector2.Distance(Vector2.zero, transform.InverseTransformPoint(controlButton.transform.position));
		}
	}

	private float ControlButtonDirectionWheelAngle {
		get {
			Vector2 pos = directionWheel.InverseTransformPoint(controlButton.transform.position);
			// Vector2.Angle is unsigned (0..180), so the sign of y restores a signed angle in
			// -180..180.
			float angle = Vector2.Angle(pos, Vector2.right);
			if (pos.y < 0) {
				angle = -angle;
			}
			return angle;
		}
	}
}
