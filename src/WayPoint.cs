/*
 * Draws an unscaled pin icon at each waypoint's position in the editor's scene view.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour
{
	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "location_pin.png", false);
	}
}
