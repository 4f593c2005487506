/*
 * Draws circular arcs with immediate-mode GL and builds filled arc meshes, sampling a shared table
 * of one unit-circle point per degree. Angles are whole degrees taken modulo 360. Equal ends mean
 * the full circle when both are 0 and nothing otherwise. The ends are ordered so drawing runs from
 * the smaller angle to the larger, and the mesh builder can reuse pooled meshes.
 */
using UnityEngine;
using MiteRa.CommonTools.Pools;

public class ArcPainter {
	/// <summary>
	/// Index i holds (cos i°, sin i°); it is filled once on first use and shared by all calls.
	/// </summary>
	static private Vector2[] circleVertices = null;
	static private void BuildVertices () {
		if (circleVertices == null) {
			circleVertices = new Vector2[360];
			for (int i = 0 ; i < 360 ; i++) {
				float angle = Mathf.Deg2Rad * i;
				circleVertices[i] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			}
		}
	}

	static public void DrawArc (Matrix4x4 matrix, float radius, int startAngle, int endAngle, Color color) {
		BuildVertices();

		// The C# remainder keeps the sign, so -90 stays -90; the vertex lookups below add 360 to
		// negative indices.
		startAngle = startAngle % 360;
		endAngle = endAngle % 360;

		if (startAngle == endAngle) {
			if (startAngle == 0) {
				endAngle = 360;
			}
			else {
				return;
			}
		}
		
		GL.PushMatrix();
		GL.MultMatrix(matrix);
		
		GL.Begin (GL.LINES);

		GL.Color (color);
		// Ordering the ends means 300 and 30 draw 30..300 rather than wrapping through 0.
		int sA = Mathf.Min(startAngle, endAngle);
		endAngle = Mathf.Max (startAngle, endAngle);
		startAngle = sA;

		Vector2 newPos = circleVertices[(startAngle < 0) ? (startAngle + 360) : startAngle];
		GL.Vertex3(newPos.x * radius, newPos.y * radius, 0);

		// GL.LINES takes vertex pairs, so each inner point is emitted twice: it ends one segment
		// and starts the next.
		for (int i = startAngle + 1 ; i < endAngle ; i++) {
			newPos = circleVertices[(i < 0) ? (i + 360) : i];
			float x = newPos.x * radius;
			float y = newPos.y * radius;
			GL.Vertex3(x, y, 0);
			GL.Vertex3(x, y, 0);
		}
		
		newPos = circleVertices[(endAngle + 360) % 360];
		GL.Vertex3(newPos.x * radius, newPos.y * radius, 0);
		
		GL.End();
		GL.PopMatrix();
	}
	
	static public void DrawThickArc (Matrix4x4 matrix, float innerRadius, float outerRadius, int startAngle, int endAngle, Color color) {
		BuildVertices();

		// handle corner cases
		if (Mathf.Approximately(innerRadius, outerRadius)) {
			// Equal radii would give a zero-width strip, so the line arc is drawn instead.
			DrawArc(matrix, innerRadius, startAngle, endAngle, color);
			return;
		}

		startAngle = startAngle % 360;
		endAngle = endAngle % 360;

		if (startAngle == endAngle) {
			if (startAngle == 0) {
				endAngle = 360;
			}
			else {
				return;
			}
		}

		float iR = Mathf.Min(innerRadius, outerRadius);
		outerRadius = Mathf.Max(innerRadius, outerRadius);
		innerRadius = iR;

		GL.PushMatrix();
		GL.MultMatrix(matrix);
		
		GL.Begin (GL.TRIANGLE_STRIP);

		GL.Color (color);

		int sA = Mathf.Min(startAngle, endAngle);
		endAngle = Mathf.Max (startAngle, endAngle);
		startAngle = sA;

		Vector2 newPos = circleVertices[(startAngle+360) % 360];
		GL.Vertex3(newPos.x * outerRadius, newPos.y * outerRadius, 0);
		GL.Vertex3(newPos.x * innerRadius, newPos.y * innerRadius, 0);

		// Each degree adds an outer and an inner vertex, and the strip forms two triangles from
		// each new pair.
		for (int i = startAngle + 1 ; i <= endAngle ; i++) {
			newPos = circleVertices[(i+360) % 360];
			GL.Vertex3(newPos.x * outerRadius, newPos.y * outerRadius, 0);
			GL.Vertex3(newPos.x * innerRadius, newPos.y * innerRadius, 0);
		}
		
		GL.End();
		GL.PopMatrix();
	}

	// the arc is drawn from the minimal value to the maximal one
	public static Mesh BuildArcMesh (float radius, int startAngle, int endAngle, Color color, float minimumAlpha = 0, bool usePool = true) {
		BuildVertices();

		startAngle = startAngle % 360;
		endAngle = endAngle % 360;

		if (startAngle == endAngle) {
			if (startAngle == 0) {
				endAngle = 360;
			}
			else {
				return new Mesh();
			}
		}
		
		int sA = Mathf.Min(startAngle, endAngle);
		endAngle = Mathf.Max (startAngle, endAngle);
		startAngle = sA;

		// One fan triangle per degree. Example: 0..90 gives 90 triangles and 92 vertices, the
		// center plus 91 rim points.
		int nbTriangles = Mathf.Abs (endAngle - startAngle);
		int nbVertices = nbTriangles + 2;

		Mesh m;
		bool needsRebuilding;
		if (usePool) {
			m = SimpleObjectPool<Mesh>.GetInstance().Allocate(m2 => {
				return m2.vertices.Length == nbVertices && m2.uv.Length == nbVertices && m2.colors.Length == nbVertices && m2.triangles.Length == nbTriangles * 3;
			}, out needsRebuilding);
		}
		else {
			m = new Mesh();
			needsRebuilding = true;
		}
		
		m.MarkDynamic();

		Vector3[] vertices;
		Vector2[] uv;
		Color[] colors;
		int[] triangles;
		
		bool shouldRebuildIndices = false;
		if (needsRebuilding) {
			vertices = new Vector3[nbVertices];
			uv = new Vector2[nbVertices];
			colors = new Color[nbVertices];
			triangles = new int[nbTriangles * 3];
		}
		else {
			// A size mismatch allocates a new array and flags a Clear, so old triangle indices are
			// dropped before a shorter vertex array is assigned.
			if (m.vertices.Length != nbVertices) {
				vertices = new Vector3[nbVertices];
				shouldRebuildIndices = true;
			}
			else {
				vertices = m.vertices;
			}
			
			if (m.uv.Length != nbVertices) {
				uv = new Vector2[nbVertices];
				shouldRebuildIndices = true;
			}
			else {
				uv = m.uv;
			}
			
			if (m.colors.Length != nbVertices) {
				colors = new Color[nbVertices];
				shouldRebuildIndices = true;
			}
			else {
				colors = m.colors;
			}
			
			if (m.triangles.Length != nbTriangles * 3) {
				triangles = new int[nbTriangles * 3];
				shouldRebuildIndices = true;
			}
			else {
				triangles = m.triangles;
			}
		}

		// draw center
		vertices[0] = Vector3.zero;
		uv[0] = Vector2.zero;
		colors[0] = color;
		
		Color border = new Color(color.r, color.g, color.b, minimumAlpha);
		// The rim v coordinate steps by at most 0.1. For 90 triangles it steps 1/90; for 5
		// triangles it is capped at 0.1.
		float v = Mathf.Min (.1f, 1f / nbTriangles);
		for (int i = 1 ; i < colors.Length ; i++) {
			colors[i] = border;
			uv[i] = new Vector2(1f, v * (i - 1));
		}

		// create triangles indices
		int exitCounter = 0;
		int tIndice = 0;
		// Triangle k is (0, k+1, k+2), which joins the center to each pair of neighbouring rim
		// vertices.
		for (; exitCounter < nbTriangles; exitCounter++) {
			triangles[tIndice++] = 0;
			triangles[tIndice++] = exitCounter + 1;
			triangles[tIndice++] = exitCounter + 2;
		}

		// draw outside of arc
		int vIndice = 1;
		// Fills rim vertices from startAngle up to endAngle.
		for (int movingIndice = startAngle ; movingIndice <= endAngle ; movingIndice++) {
			// Adding 360 before the modulo maps negative angles, and the end value 360 of a full
			// circle, to valid indices.
			Vector2 newPos = circleVertices[(movingIndice + 360) % 360];
			vertices[vIndice++] = new Vector3(newPos.x * radius, newPos.y * radius, 0);
		}
		
		if (shouldRebuildIndices) {
			m.Clear();
		}
		
		m.vertices = vertices;
		m.uv = uv;
		m.colors = colors;
		m.triangles = triangles;
		m.Optimize();
		
		return m;
	}
}
