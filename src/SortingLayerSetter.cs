/*
 * Applies the inspector-set sorting layer name and order to the attached Renderer once, in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SortingLayerSetter : MonoBehaviour {
	public string sortingLayerName;
	public int sortingOrder;
	
	private void Awake() {
		this.renderer.sortingLayerName = this.sortingLayerName;
		this.renderer.sortingOrder = this.sortingOrder;
	}
}
