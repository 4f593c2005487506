/*
 * Keeps the camera on a tracked object every frame. In translation mode it pushes the view back
 * inside a box collider's world bounds; in the other mode it copies the object's rotation, turned
 * -90 degrees. A shake adds a random offset that fades out linearly over shakeSeconds.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
	public enum TrackingMode {
		TranslationOnly,
		TranslationAndRotation
	}
	public TrackingMode trackingMode = TrackingMode.TranslationOnly;
	public GameObject trackedObject = null;
	public GameObject trackingLimits = null;
	
	private Vector3 trackingOffset;
	private Bounds trackingBounds;

	private bool shaking = false;
	private float startShakingAt;
	public float shakeSeconds = .5f;
	public float shakeMaxAmplitude = 5f;
	public float shakeFrameStep = 3f;
	private int shakingLastKeyFrame;
	private Vector3 shakeOffset;

	void Start () {
		if (trackedObject != null && trackingLimits != null) {
			Vector3 position = trackedObject.transform.position;
			position.z = transform.position.z;
			transform.position = position;

			// Computed after the move above, so the offset holds only the z distance and the
			// camera centers on the target in x and y.
			trackingOffset = transform.position - trackedObject.transform.position;

			BoxCollider2D bc = trackingLimits.GetComponent<BoxCollider2D>();
			Vector3 size = new Vector3(bc.size.x * trackingLimits.transform.localScale.x, bc.size.y * trackingLimits.transform.localScale.y, 0);
			trackingBounds = new Bounds(trackingLimits.transform.TransformPoint(bc.center), size);
		}
	}
	
	void Update () {
		if (trackedObject != null && trackingLimits != null) {
			transform.position = trackedObject.transform.position + trackingOffset;
			
			if (trackingMode == TrackingMode.TranslationOnly) {
				Vector3 topLeft = camera.ScreenToWorldPoint(new Vector2(0, camera.pixelHeight));
				Vector3 bottomRight = camera.ScreenToWorldPoint(new Vector2(camera.pixelWidth, 0));
				
				Vector3 correction = Vector3.zero;
				
				if (topLeft.x < trackingBounds.min.x) {
					correction.x += trackingBounds.min.x - topLeft.x;
				}
				if (topLeft.y > trackingBounds.max.y) {
					correction.y -= topLeft.y - trackingBounds.max.y;
				}
				if (bottomRight.x > trackingBounds.max.x) {
					correction.x -= bottomRight.x - trackingBounds.max.x;
				}
				if (bottomRight.y < trackingBounds.min.y) {
					correction.y += trackingBounds.min.y - bottomRight.y;
				}

				if (correction != Vector3.zero) {
					transform.position += correction;
				}
			}
			else {
				transform.rotation = trackedObject.transform.rotation;
				transform.Rotate(0, 0, -90);
			}

			if (shaking) {
				float shakingTime = Time.realtimeSinceStartup - startShakingAt;
				if (shakingTime > shakeSeconds) {
					shaking = false;
				}
				else if (Time.frameCount - shakingLastKeyFrame == shakeFrameStep) {
					shakingLastKeyFrame = Time.frameCount;
					// Example: 0.25 s into a 0.5 s shake, the amplitude is half of
					// shakeMaxAmplitude.
					float amplitudeFactor = 1 - (shakingTime / shakeSeconds);
					shakeOffset = new Vector3(Random.Range(-1f, 1f) * shakeMaxAmplitude * amplitudeFactor, Random.Range(-1f, 1f) * shakeMaxAmplitude * amplitudeFactor, 0);
					transform.position += shakeOffset;
				} else {
					// The position is reset from the target every frame, so adding the same offset
					// again holds it steady instead of drifting.
					transform.position += shakeOffset;
				}
			}
		}
	}

	public void Shake () {
		shaking = true;
		startShakingAt = Time.realtimeSinceStartup;
		shakingLastKeyFrame = Time.frameCount;
	}
}
