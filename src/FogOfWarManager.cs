/*
 * Keeps a fog texture over a mesh and cuts soft-edged circular holes in its alpha when
 * RevealCircleArea is given a world position and radius. The 512×512 texture is static, so all
 * instances share one texture, and each instance's Awake resets it to opaque black. Awake rewrites
 * the mesh UVs with ratios that keep fog texels square. RevealCircleArea converts world points
 * with the same ratios, so the two must stay in step. Subclasses override the virtual members to
 * change the space the bounds are measured in.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class FogOfWarManager : MonoBehaviour
{
    // Current texture
    static Texture2D _fowTexture = null;

    // UVs conversion ratios
    float uvRatioW;
    float uvRatioH;

    protected virtual void Awake()
    {
        // Fix UVs
        FixUVs();
        // A texture left by an earlier instance is cleared here. A new texture is cleared by the
        // fowTexture getter when it is assigned below.
        if (_fowTexture != null)
        {
            ClearTexture(Color.black);
        }
        renderer.material.mainTexture = fowTexture;

        // Initialize renderer.
        renderer.sortingOrder = 1;
        if (!renderer.enabled)
        {
            renderer.enabled = true;
        }
    }

    #region Overridable members

    private Texture2D fowTexture
    {
        get
        {
            if (_fowTexture == null)
            {
                _fowTexture = new Texture2D(512, 512, TextureFormat.RGBA32, false);
                ClearTexture(Color.black);
            }
            return _fowTexture;
        }
    }

    private Mesh _mesh = null;
    /// <summary>
    /// Read from the MeshFilter on first use. The setter also gives the new mesh to the MeshFilter
    /// and clears both bounds caches, so meshMin and meshSize follow the new mesh.
    /// </summary>
    protected Mesh mesh
    {
        get
        {
            if (_mesh == null)
            {
                _mesh = GetComponent<MeshFilter>().mesh;
            }
            return _mesh;
        }
        set
        {
            GetComponent<MeshFilter>().mesh = value;
            _mesh = value;
            meshMinInitialized = meshSizeInitialized = false;
        }
    }

    private Vector3 _meshMin;
    private bool meshMinInitialized = false;
    protected virtual Vector3 meshMin
    {
        get
        {
            if(!meshMinInitialized)
            {
                _meshMin = mesh.bounds.min;
                meshMinInitialized = true;
            }
            return _meshMin;
        }
    }

    private Vector3 _meshSize;
    private bool meshSizeInitialized = false;
    protected virtual Vector3 meshSize
    {
        get
        {
            if (!meshSizeInitialized)
            {
                _meshSize = mesh.bounds.size;
                meshSizeInitialized = true;
            }
            return _meshSize;
        }
    }

    #endregion

    #region Texture management

    /// <summary>
    /// Works on the shared static texture, which must already exist. Apply uploads the changed
    /// pixels.
    /// </summary>
    private static void ClearTexture(Color col)
    {
        Color[] colors = _fowTexture.GetPixels();
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = col;
        }
        _fowTexture.SetPixels(colors);
        _fowTexture.Apply();
    }

    private void FixUVs()
    {
        Vector3 spriteSize = renderer.bounds.size;
        float spriteRatio = spriteSize.x / spriteSize.y;

        // The longer side spans meshSize times its ratio and the shorter side a proportional part.
        // For example, a unit quad drawn 20×10 gets uvRatioW 1 and uvRatioH 0.5, so its far
        // corner, 1 from meshMin on each axis, maps to UV (1, 0.5).
        if (spriteRatio > 1)
        {
            uvRatioW = meshSize.x;
            uvRatioH = meshSize.y / spriteRatio;
        }
        else
        {
            uvRatioW = spriteRatio * meshSize.x;
            uvRatioH = meshSize.y;
        }

        // Fix UVs
        Vector2[] newUVs = new Vector2[mesh.vertices.Length];
        for (int i = 0; i < mesh.vertices.Length; i++)
        {
            Vector3 p = mesh.vertices[i];
            newUVs[i] = new Vector2((p.x - meshMin.x) * uvRatioW, (p.y - meshMin.y) * uvRatioH);
        }
        mesh.uv = newUVs;
    }

    #endregion

    #region Conversion functions

    private IntVector2 UVToTexel(Vector2 uv)
    {
        // Floors the scaled UV, so UV 0.5 on the 512-texel texture gives texel 256.
        return new IntVector2(Mathf.FloorToInt(uv.x * fowTexture.width),
            Mathf.FloorToInt(uv.y * fowTexture.height));
    }

    private int TexelToTextureOffset(IntVector2 v)
    {
        return v.y * fowTexture.width + v.x;
    }

    #endregion

    #region Reveal functions

    public virtual void RevealCircleArea(Vector3 worldPosition, float worldRadius)
    {
        // Converts the world radius to texels against the larger scale axis. For example, radius 2
        // with scale (10, 5) gives 2 / 10 × 512 = 102.4, which rounds to 102.
        int radius = Mathf.RoundToInt(worldRadius /
            Mathf.Max(transform.localScale.x, transform.localScale.y) * fowTexture.width);
        // Maps the point the same way FixUVs maps vertices, so the texel lines up with what the
        // renderer shows at that position.
        Vector3 uv = transform.InverseTransformPoint(worldPosition);
        uv -= meshMin;
        uv.x *= uvRatioW;
        uv.y *= uvRatioH;
        IntVector2 t = UVToTexel(uv);
        // The outer half of the radius, by integer division (51 for 102), becomes the soft edge.
        FillCircle(fowTexture, t.x, t.y, radius, radius / 2);
    }

    private static void SetPixelInTexture(Texture2D _tex, Color[] colors, int x, int y, float a)
    {
        // Only the row is checked here. Callers check the column, because an out-of-range x would
        // land in a neighbouring row of the flat array. Keeping the minimum alpha means reveals
        // only ever lower the fog, so overlapping circles and repeated writes of the same pixel do
        // no harm.
        if (y >= 0 && y < _tex.height)
        {
            int textureOffset = y * _tex.width + x;
            colors[textureOffset].a = Mathf.Min(colors[textureOffset].a, a);
        }
    }

    private static void FillCircle(Texture2D _tex, int centerX, int centerY, int radius, int blurEdge = 0)
    {
        // Walks the circle in midpoint style with integer error terms. For each row offset y it
        // fills rows centerY ± y across ± d. When the error term turns positive, it also fills
        // rows centerY ± d across ± y before shrinking d, so the two passes together cover the
        // disc by symmetry. All writes go into one pixel copy that is written back and uploaded
        // once at the end.
        int d = radius;
        int dSq = d * d;
        int y = 0;
        int ySq = 0;

        int p = 1 - (radius << 1);
        int dx = 0;
        int dy = 0;

        int curX, curY, nextY;

        int be = Mathf.Clamp(blurEdge, 0, radius);
        Color[] colors = _tex.GetPixels();
        float blur = 1;

        while (d >= y)
        {
            for (int curXNeg = -d; curXNeg <= 0; ++curXNeg)
            {
                if (be > 0)
                {
                    int distance = (int)Mathf.Sqrt(curXNeg * curXNeg + ySq);
                    // Alpha is 0 inside radius − be and rises linearly to 1 at the rim. For
                    // example, with radius 102 and be 51, distance 40 gives 0 and distance 76
                    // gives 1 − 26/51 ≈ 0.49.
                    if (distance < radius - be)
                    {
                        blur = 0.0f;
                    }
                    else
                    {
                        blur = 1f - (float)(radius - distance) / be;
                    }
                }
                // Pixels that would get alpha 1 are skipped, because taking the minimum would
                // leave them unchanged.
                if (!Mathf.Approximately(blur, 1.0f))
                {
                    curX = centerX + curXNeg;
                    curY = centerY + y;
                    nextY = centerY - y;
                    if (curX >= 0 && curX < _tex.width)
                    {
                        SetPixelInTexture(_tex, colors, curX, curY, blur);
                        // At y 0 both rows are the same row, so the mirrored write is skipped. A
                        // curXNeg of 0 likewise skips the mirrored column.
                        if (y != 0)
                        {
                            SetPixelInTexture(_tex, colors, curX, nextY, blur);
                        }
                    }
                    if (curXNeg != 0)
                    {
                        curX = centerX - curXNeg;
                        if (curX >= 0 && curX < _tex.width)
                        {
                            SetPixelInTexture(_tex, colors, curX, curY, blur);
                            if (y != 0)
                            {
                                SetPixelInTexture(_tex, colors, curX, nextY, blur);
                            }
                        }
                    }
                }
            }

            dx += dy;
            dy += 2;
            if ((dx << 1) + p > 0)
            {
                for (int curYNeg = -y; curYNeg <= 0; ++curYNeg)
                {
                    if (be > 0)
                    {
                        int distance = (int)Mathf.Sqrt(curYNeg * curYNeg + dSq);
                        if (distance < radius - be)
                        {
                            blur = 0.0f;
                        }
                        else
                        {
                            blur = 1 - (float)(radius - distance) / be;
                        }
                    }
                    if (!Mathf.Approximately(blur, 1.0f))
                    {
                        curX = centerX + curYNeg;
                        curY = centerY + d;
                        nextY = centerY - d;
                        if (curX >= 0 && curX < _tex.width)
                        {
                            SetPixelInTexture(_tex, colors, curX, curY, blur);
                            SetPixelInTexture(_tex, colors, curX, nextY, blur);
                        }
                        if (curYNeg != 0)
                        {
                            curX = centerX - curYNeg;
                            if (curX >= 0 && curX < _tex.width)
                            {
                                SetPixelInTexture(_tex, colors, curX, curY, blur);
                                SetPixelInTexture(_tex, colors, curX, nextY, blur);
                            }
                        }
                    }
                }
                d--;
                dSq = d * d;
                dx += p;
                p += 2;
            }
            y++;
            ySq = y * y;
        }
        _tex.SetPixels(colors);
        _tex.Apply();
    }

    #endregion
}
