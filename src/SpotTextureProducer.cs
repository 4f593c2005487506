using UnityEngine;

public class SpotTextureProducer : MonoBehaviour {
	/// <summary>
	/// The renderer is hidden; it only supplies the transform matrix sent to shaders.
	/// </summary>
	private void Awake() {
		if(this.renderer != null) {
			this.renderer.enabled = false;
		}
	}
	
	// Update is called once per frame
	private void Update () {
		// Runs every frame so shaders follow this object as it moves.
		Shader.SetGlobalMatrix("_SpotMatrix", this.renderer.worldToLocalMatrix);
	}
}
