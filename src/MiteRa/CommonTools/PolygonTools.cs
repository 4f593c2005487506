/*
 * Builds a flat regular polygon mesh as a triangle fan around a center vertex, in the XY plane, or
 * in the XZ plane with invertYZ; it returns null outside 3 to 360 sides.
 */
using UnityEngine;

namespace MiteRa.CommonTools
{

	public class PolygonTools {
		
		public static Mesh BuildPolygonMesh(int nbSides, bool invertYZ = false) {
			if (nbSides < 3 || nbSides > 360)
				return null;
			
			Vector3[] vertices = new Vector3[nbSides + 1];
			int[] triangles = new int[nbSides * 3];
			Vector3[] normals = new Vector3[nbSides + 1];
			Vector2[] uv = new Vector2[nbSides + 1];
			
			vertices[0] = Vector3.zero;
			normals[0] = invertYZ ? Vector3.up : Vector3.forward;
			uv[0] = new Vector2(0.5f, 0.5f);
			
			// Angles are floored to whole degrees: with 7 sides the step is about 51.43, so the
			// second rim vertex uses 51.
			float step = 360f / nbSides;
			float arcAngle = 0;
			
			int i = 1, j = 0;
			for (; i <= nbSides; i++) {
				Vector2 tmp = ArcPainter.vertex(Mathf.FloorToInt(arcAngle));
				vertices[i] = invertYZ ? new Vector3(tmp.x, 0, tmp.y) : new Vector3(tmp.x, tmp.y);
				normals[i] = normals[0];
				uv[i] = new Vector2((tmp.x + 1) / 2, (tmp.y + 1) / 2);
				
				if (i > 1) {
					triangles[j++] = 0;
					triangles[j++] = i;
					triangles[j++] = i - 1;
				}
				
				arcAngle += step;
			}
			
			// The loop leaves i at nbSides + 1; this closing triangle joins the last rim vertex
			// back to vertex 1, giving nbSides triangles in all.
			triangles[j++] = 0;
			triangles[j++] = 1;
			triangles[j++] = i - 1;
			
			return new Mesh() { vertices = vertices, triangles = triangles, uv = uv, normals = normals };
		}
	}
}
