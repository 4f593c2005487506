/*
 * Replaces the fog texture with a grid mesh whose vertex colours carry the fog. Vertices start
 * opaque black, and RevealCircleArea lowers their alpha around a world point. Its Awake does not
 * call the base Awake, so no texture, UV rewrite or sorting order is set up. The grid is built
 * once, on Awake or on the first reveal, from the world extent that the meshMin and meshSize
 * overrides give.
 */
using UnityEngine;
using System.Linq;

public class FogOfWarManagerMesh : FogOfWarManager
{
    /// <summary>
    /// World distance between neighbouring grid vertices. RevealCircleArea also measures distances
    /// in this unit.
    /// </summary>
    public float gridInterval = 16.0f;
    private bool meshBuilt = false;
    private int nbHVertices = 0;
    private int nbVVertices = 0;
    private Color[] colors = null;

    protected override void Awake()
    {
        BuildMesh();

        // Initialize renderer.
        if (!renderer.enabled)
        {
            renderer.enabled = true;
        }
    }

    #region Overridable members

    protected override Vector3 meshMin
    {
        get { return transform.TransformPoint(base.meshMin); }
    }

    protected override Vector3 meshSize
    {
        get { return Vector3.Scale(base.meshSize, transform.localScale); }
    }

    #endregion

    #region Reveal functions

    public override void RevealCircleArea(Vector3 worldPosition, float worldRadius)
    {
        BuildMesh();

        Vector3 mMin = meshMin;
        Vector3 center = worldPosition - mMin;
        // Finds the grid cell holding the point and the radius in grid steps. For example, with
        // gridInterval 16 and radius 64, intervalRadius is 4 and the scanned box is 8 cells wide,
        // clamped to the grid.
        int cx = Mathf.FloorToInt(center.x / gridInterval);
        int cy = Mathf.FloorToInt(center.y / gridInterval);
        float intervalRadius = worldRadius / gridInterval;
        int size = Mathf.FloorToInt(intervalRadius * 2);

        bool isChanged = false;

        Bounds bounds = new Bounds(
            new Vector3(cx, cy, 0), new Vector3(size, size, 1));
        
        int startY = Mathf.Max(0, Mathf.FloorToInt(bounds.min.y));
        int startX = Mathf.Max(0, Mathf.FloorToInt(bounds.min.x));
        int endY = Mathf.Min(nbVVertices, Mathf.FloorToInt(bounds.max.y));
        int endX = Mathf.Min(nbHVertices, Mathf.FloorToInt(bounds.max.x));
        Vector3 boundCenter = bounds.center;

        for (int j = startY; j < endY; j++)
        {
            int jj = j * nbHVertices;
            for (int i = startX; i < endX; i++)
            {
                float dist = Mathf.Sqrt(
                    (boundCenter.x - i) * (boundCenter.x - i)
                    + (boundCenter.y - j) * (boundCenter.y - j));

                // Alpha is 0 within half the radius and rises linearly to 1 at the full radius.
                // For example, dist 3 with intervalRadius 4 gives (0.75 − 0.5) × 2 = 0.5.
                float a = (dist / intervalRadius - 0.5f) * 2;
                if (a < 0)
                {
                    a = 0;
                }
                
                int index =  jj + i;
                // Alpha is only ever lowered, so earlier reveals are kept. The colours are sent to
                // the mesh only when some vertex changed.
                if (a < 1 && colors[index].a > a)
                {
                    isChanged = true;
                    colors[index].a = a;
                }
            }
        }

        if (isChanged)
        {
            mesh.colors = colors;
        }
    }

    private void BuildMesh()
    {
        if(meshBuilt)
        {
            return;
        }

        // Both values are read before the transform reset below, because the overrides convert
        // through the transform. The new mesh is then laid out over that former extent.
        Vector3 mMin = meshMin;
        Vector3 mSize = meshSize;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;

        Mesh mesh = new Mesh();
        mesh.MarkDynamic();

        // One vertex per interval plus a closing row and column. For example, a width of 100 with
        // interval 16 gives ceil(6.25) + 1 = 8 columns.
        nbHVertices = Mathf.CeilToInt(mSize.x / gridInterval) + 1;
        nbVVertices = Mathf.CeilToInt(mSize.y / gridInterval) + 1;
        int nbVertices = nbHVertices * nbVVertices;

        Vector3[] v = new Vector3[nbVertices];
        colors = new Color[nbVertices];
        int[] ind = new int[nbVertices * 6];

        int idx = 0;
        for (int i = 0; i < nbVertices; ++i)
        {
            v[i] = new Vector3(mMin.x + (i % nbHVertices) * gridInterval,
                mMin.y + (i / nbHVertices) * gridInterval,
                mMin.z);
            colors[i] = Color.black;

            // Ignore lines and columns
            if(i >= nbVertices - nbHVertices - 1
                || i % nbHVertices == nbHVertices - 1)
            {
                continue;
            }

            ind[idx++] = i;
            ind[idx++] = i + nbHVertices;
            ind[idx++] = i + 1;

            ind[idx++] = i + 1;
            ind[idx++] = i + nbHVertices;
            ind[idx++] = i + nbHVertices + 1;
        }

        mesh.vertices = v;
        mesh.colors = colors;

        mesh.triangles = ind;

        // Assigning through the property gives the mesh to the MeshFilter and clears the cached
        // bounds.
        this.mesh = mesh;

        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        if (collider != null)
        {
            collider.center = mesh.bounds.center;
            collider.size = mesh.bounds.size;
        }

        meshBuilt = true;
    }

    #endregion
}
