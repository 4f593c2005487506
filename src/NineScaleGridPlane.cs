/*
 * Builds a nine-slice quad from a 4 by 4 vertex grid. The slice fields place the inner columns and
 * rows in local units, and the marker fields give their UV coordinates. As a result, corner cells
 * keep a fixed size while width and height stretch the middle. Triangles are built only on the
 * first generation; later calls rewrite positions and UVs of the shared mesh.
 */
using UnityEngine;

public class NineScaleGridPlane : MonoBehaviour
{
	#region Members
	public bool centerPivot = true;
	public float width = 3;
	public float horizontalFirstSlice = 1;
	public float horizontalSecondSlice = 2;
	public float horizontalFirstMarker = 1.0f / 3.0f;
	public float horizontalSecondMarker = 2.0f / 3.0f;
	public float height = 1.5f;
	public float verticalFirstSlice = 0.5f;
	public float verticalSecondSlice = 1;
	public float verticalFirstMarker = 1.0f / 3.0f;
	public float verticalSecondMarker = 2.0f / 3.0f;

	/// <summary>
	/// False forces the topology to be rebuilt; it is reset whenever a MeshFilter has to be added.
	/// </summary>
	private bool meshGenerated = false;
	#endregion // Members
	
	#region Methods
	public void UpdateMesh ()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			// Add it
			meshFilter = gameObject.AddComponent<MeshFilter>();
			meshGenerated = false;
		}
		
		if (renderer == null)
		{
			// Add it
			gameObject.AddComponent<MeshRenderer>();
		}
		
		Vector3[] vertices;
		Vector2[] uv;
		Mesh mesh;
		
		if (!meshGenerated)
		{
			mesh = new Mesh();
			meshFilter.mesh = mesh;

			vertices = new Vector3[16];
			uv = new Vector2[16];
			int[] triangles = new int[9 * 6];
			
			int index = 0;
			// Vertices are stored row by row, four per row, at index row*4+col. Skipping 3 and 7,
			// which end a row, leaves 9 cells of 6 indices, which is 54. For i=5 the triangles are
			// (5,9,6) and (6,9,10).
			for (int i = 0; i < 11; ++i)
			{
				if ((i == 3) || (i == 7))
					continue;

				triangles[index++] = i;
				triangles[index++] = i + 4;
				triangles[index++] = i + 1;
				triangles[index++] = i + 1;
				triangles[index++] = i + 4;
				triangles[index++] = i + 5;
			}
			// The arrays are still all zero here; real values are written below and assigned
			// again.
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.triangles = triangles;
			meshGenerated = true;
		}
		else
		{
			// Reusing sharedMesh keeps the existing triangle list.
			mesh = meshFilter.sharedMesh;
			vertices = mesh.vertices;
			uv = mesh.uv;
		}

		vertices[0] = Vector3.zero;
		uv[0] = Vector2.zero;
		vertices[1] = new Vector3(horizontalFirstSlice, 0, 0);
		uv[1] = new Vector2(horizontalFirstMarker, 0);
		vertices[2] = new Vector3(horizontalSecondSlice, 0, 0);
		uv[2] = new Vector2(horizontalSecondMarker, 0);
		// With the defaults, columns sit at x = 0, 1, 2, 3 and rows at y = 0, 0.5, 1, 1.5.
		vertices[3] = Vector3.right * width;
		uv[3] = Vector2.right;
		
		vertices[4] = new Vector3(0, verticalFirstSlice, 0);
		uv[4] = new Vector2(0, verticalFirstMarker);
		vertices[5] = new Vector3(horizontalFirstSlice, verticalFirstSlice, 0);
		uv[5] = new Vector2(horizontalFirstMarker, verticalFirstMarker);
		vertices[6] = new Vector3(horizontalSecondSlice, verticalFirstSlice, 0);
		uv[6] = new Vector2(horizontalSecondMarker, verticalFirstMarker);
		vertices[7] = new Vector3(width, verticalFirstSlice, 0);
		uv[7] = new Vector2(1, verticalFirstMarker);
		
		vertices[8] = new Vector3(0, verticalSecondSlice, 0);
		uv[8] = new Vector2(0, verticalSecondMarker);
		vertices[9] = new Vector3(horizontalFirstSlice, verticalSecondSlice, 0);
		uv[9] = new Vector2(horizontalFirstMarker, verticalSecondMarker);
		vertices[10] = new Vector3(horizontalSecondSlice, verticalSecondSlice, 0);
		uv[10] = new Vector2(horizontalSecondMarker, verticalSecondMarker);
		vertices[11] = new Vector3(width, verticalSecondSlice, 0);
		uv[11] = new Vector2(1, verticalSecondMarker);
		
		vertices[12] = Vector3.up * height;
		uv[12] = Vector2.up;
		vertices[13] = new Vector3(horizontalFirstSlice, height, 0);
		uv[13] = new Vector2(horizontalFirstMarker, 1);
		vertices[14] = new Vector3(horizontalSecondSlice, height, 0);
		uv[14] = new Vector2(horizontalSecondMarker, 1);
		vertices[15] = new Vector3(width, height, 0);
		uv[15] = Vector2.one;
		
		// With width 3 and height 1.5, every vertex shifts by (-1.5, -0.75), so the quad spans
		// -1.5 to 1.5 by -0.75 to 0.75.
		if (centerPivot)
		{
			for (int i = 0; i < vertices.Length; ++i)
			{
				vertices[i].x -= width / 2f;
				vertices[i].y -= height / 2f;
			}
		}

		// Mesh.vertices returns a copy, so edits take effect only when assigned back.
		mesh.vertices = vertices;
		mesh.uv = uv;
	}
	#endregion // Methods
}
