/*
 * Animates a quad's texture window by interpolating a UV rectangle from startUVs to endUVs as
 * Phase moves from 0 to 1, and rewrites the mesh's four UVs on Awake and on every Phase change.
 */
using UnityEngine;
 
public class QuadTextureAnimator : MonoBehaviour {
	
	public Rect startUVs = new Rect(0f, 0f, 0.5f, 0.5f);
	public Rect endUVs = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
 
	private float _phase = 0f;
	private Mesh mesh;
 
	void Awake () 
	{
        mesh = GetComponent<MeshFilter> ().mesh;
		UpdateUVs ();
	}
 
	public float Phase
	{ 
	    get 
		{ 
			return _phase; 
		}
	 
	    set 
		{ 
			_phase = Mathf.Clamp01 (value);
			UpdateUVs ();
		}
	}
 
	void UpdateUVs () 
	{
		float xMin = Mathf.Lerp (startUVs.xMin, endUVs.xMin, _phase);
		float yMin = Mathf.Lerp (startUVs.yMin, endUVs.yMin, _phase);
		
		float xMax = Mathf.Lerp (startUVs.xMax, endUVs.xMax, _phase);
		float yMax = Mathf.Lerp (startUVs.yMax, endUVs.yMax, _phase);
 
		// The mesh needs at least four UVs; with the default rects, Phase 0.5 gives xMin 0.25 and
		// xMax 0.75.
		Vector2[] newUVs = mesh.uv;
		newUVs[0] = new Vector2(xMin, yMin);
		newUVs[1] = new Vector2(xMax, yMax);
		newUVs[2] = new Vector2(xMax, yMin);
		newUVs[3] = new Vector2(xMin, yMax);
		mesh.uv = newUVs;
	}
}
