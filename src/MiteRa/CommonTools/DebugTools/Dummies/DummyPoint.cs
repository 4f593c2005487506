/*
 * Marks a point in the editor by drawing a yellow three-axis cross of total length size as gizmos.
 */
using UnityEngine;

namespace MiteRa.CommonTools.DebugTools.Dummies
{
	/// <summary>
	/// Point in scene to debug.
	/// </summary>
	[AddComponentMenu ("MiteRa/Common Tools/Debug Tools/Dummies/Point")]
	public class DummyPoint : DummyBase
	{
		public float size = 1.0f;

		#region Gizmos drawing
		void OnDrawGizmos()
		{
			float half = this.size / 2f;
			
			// Drawing in local space makes the cross follow the object's position, rotation and
			// scale.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(Vector3.up * half, Vector3.down * half);
			Gizmos.DrawLine(Vector3.right * half, Vector3.left * half);
			Gizmos.DrawLine(Vector3.forward * half, Vector3.back * half);
		}
		#endregion
	}
}
