/*
 * Rotates a quaternion by adding Euler angles to its own: (0, 90, 0) plus (0, 45, 0) gives
 * Euler(0, 135, 0).
 */
using UnityEngine;

namespace MiteRa.CommonTools
{

	public class QuaternionTools {
		
		public static Quaternion RotateQuaternion(Quaternion entry, float xAngle, float yAngle, float zAngle) {
			return RotateQuaternion(entry, new Vector3(xAngle, yAngle, zAngle));
		}
		
		public static Quaternion RotateQuaternion(Quaternion entry, Vector3 eulerAngles) {
			return Quaternion.Euler(entry.eulerAngles + eulerAngles);
		}
	}
}
