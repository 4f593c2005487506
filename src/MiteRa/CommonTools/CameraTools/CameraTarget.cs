/*
 * Turns the camera toward target after each frame's updates, in edit mode too, with upVector as
 * up; a null target leaves the camera as it is.
 */
using UnityEngine;

namespace MiteRa.CommonTools.CameraTools {
	[RequireComponent(typeof(Camera))]
    [AddComponentMenu("MiteRa/Common Tools/Camera Tools/Camera Target")]
	[DisallowMultipleComponent()]
    [ExecuteInEditMode()]
	public class CameraTarget : MonoBehaviour {
	    public Transform target;
	    public Vector3 upVector = Vector3.up;

	    void LateUpdate() {
	        if (target != null) {
	            transform.LookAt(target, upVector);
	        }
	    }
	}
}
