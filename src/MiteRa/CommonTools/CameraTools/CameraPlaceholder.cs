/*
 * Stores a camera pose and lens settings on a scene object. MatchCamera copies them from a camera,
 * MoveCameraTo writes them back, and LateUpdate repeats that write every frame for trackedCamera
 * when one is set. The stored settings are also drawn as a yellow frustum or box gizmo.
 */
using UnityEngine;


namespace MiteRa.CommonTools.CameraTools {
	[AddComponentMenu("MiteRa/Common Tools/Camera Placeholder")]
	public class CameraPlaceholder : MonoBehaviour {
	    public Camera sourceCamera;
	    public float farClipPlane;
	    public float nearClipPlane;
	    public float fieldOfView;
	    public bool orthographic;
	    public float orthographicSize;
	    public Transform target;
	    public Camera trackedCamera;

	    public void MoveCameraTo(Camera cam) {
	        cam.transform.position = transform.position;
	        cam.transform.rotation = transform.rotation;
	        cam.farClipPlane = farClipPlane;
	        cam.nearClipPlane = nearClipPlane;
	        cam.fieldOfView = fieldOfView;
	        cam.orthographic = orthographic;
	        cam.orthographicSize = orthographicSize;
	        // The look-at target is passed on only when HasComponent reports a CameraTarget on the
	        // camera.
	        if (cam.HasComponent<CameraTarget>()) {
	            cam.GetComponent<CameraTarget>().target = target;
	        }
	    }

	    public void MatchCamera(Camera cam) {
	        sourceCamera = cam;
	        transform.position = cam.transform.position;
	        transform.rotation = cam.transform.rotation;
	        farClipPlane = cam.farClipPlane;
	        nearClipPlane = cam.nearClipPlane;
	        fieldOfView = cam.fieldOfView;
	        orthographic = cam.orthographic;
	        orthographicSize = cam.orthographicSize;
	        // A camera without a CameraTarget clears the stored target.
	        target = cam.HasComponent<CameraTarget>() ? cam.GetComponent<CameraTarget>().target : null;
	    }

	    void OnDrawGizmos() {
	        Gizmos.color = Color.yellow;
	        // Drawing in local space makes the gizmo follow the placeholder's position and
	        // rotation.
	        Gizmos.matrix = transform.localToWorldMatrix;
	        var aspectRatio = sourceCamera == null ? 16 / 9f : sourceCamera.aspect; //16:9 aspect ratio
	        if (orthographic) {
	            // The box is centred midway between the clip planes, so near 1 and far 11 give z =
	            // 6 and a depth of 10.
	            var pos = Vector3.forward * (nearClipPlane + (farClipPlane - nearClipPlane)/2);
	            var size = new Vector3(orthographicSize*aspectRatio*2,orthographicSize*2,farClipPlane - nearClipPlane);
	            
	            Gizmos.DrawWireCube(pos, size);
	        } else {
	            Gizmos.DrawFrustum(Vector3.zero,fieldOfView,farClipPlane,nearClipPlane,aspectRatio);
	        }
	    }

	    
	    void LateUpdate() {
	        if (trackedCamera != null) {
	            MoveCameraTo(trackedCamera);
	        }
	    }
	}
}
