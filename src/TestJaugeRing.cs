/*
 * Before each draw, selects pass 0 of a material built from the named shader, then asks ArcPainter
 * to draw a red arc from angleRange.Start to angleRange.End in this object's space; the material
 * is created in Awake and destroyed in OnDestroy.
 */
using UnityEngine;

public class TestJaugeRing : MonoBehaviour {

	public AngleRange angleRange;

	private Material lineMaterial;

	void Awake() {
		lineMaterial = new Material(Shader.Find("MiteRa/DirectColor"));
	}

	void OnDestroy() {
		Destroy(lineMaterial);
	}

	void OnRenderObject () {
		lineMaterial.SetPass(0);
		ArcPainter.DrawThickArc(
			transform.localToWorldMatrix, 
			100, 
			120, 
			angleRange.Start, 
			angleRange.End, 
			Color.red
		);
	}

}
