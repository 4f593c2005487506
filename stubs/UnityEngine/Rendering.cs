// Part of the plain stand-in of the Unity engine (UnityEngine) that runs the game's scripts under Mono:
// rendering. Cameras with real orthographic and perspective projections, renderers and their bounds,
// meshes, materials (a real property bag), shaders, textures with real pixels, sprites, fonts,
// TextMesh, GUITexture/GUIText with real hit tests, GL/Gizmos/Graphics/GUI calls and particle systems.
// Values are kept; nothing is drawn. GUI.Button answers the touches of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum CameraClearFlags { Skybox = 1, Nothing = 4 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center }
	public enum FontStyle { Normal }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum EventType { repaint = 7 }

	public sealed class Camera : Behaviour {
		private float fixedAspect = -1f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>()) {
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") {
						return c;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras {
			get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); }
		}

		public Rect pixelRect {
			get {
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
		}

		public float pixelWidth {
			get { return pixelRect.width; }
		}

		public float pixelHeight {
			get { return pixelRect.height; }
		}

		public float aspect {
			get { return fixedAspect > 0f ? fixedAspect : pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; }
			set { fixedAspect = value; }
		}

		// Settings, transform and layer, as Unity's CopyFrom does.
		public void CopyFrom(Camera other) {
			fixedAspect = other.fixedAspect;
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			targetTexture = other.targetTexture;
			rect = other.rect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		public void Render() {
		}

		// Half the view's width and height at distance z in front of the camera.
		private Vector2 HalfView(float z) {
			float half = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(half * aspect, half);
		}

		// The camera looks along its +z; its view space is its local space without scale (z = distance).
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfView(c.z);
			return new Vector3(0.5f + 0.5f * c.x / half.x, 0.5f + 0.5f * c.y / half.y, c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			Vector2 half = HalfView(position.z);
			Vector3 c = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * c;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) {
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position) {
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.rotation * Vector3.forward : origin - transform.position);
		}
	}

	public abstract class Renderer : Component {
		private Material[] mats = new Material[0];
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Matrix4x4 worldToLocalMatrix {
			get { return transform.worldToLocalMatrix; }
		}

		public Material sharedMaterial {
			get { return mats.Length > 0 ? mats[0] : null; }
			set { Assign(0, value, false); }
		}

		// As in Unity, reading gives this renderer's own copy, made on the first read.
		public Material material {
			get { return Own(0); }
			set { Assign(0, value, true); }
		}

		public Material[] materials {
			get {
				Material[] result = new Material[mats.Length];
				for (int i = 0; i < result.Length; i++) {
					result[i] = Own(i);
				}
				return result;
			}
			set {
				mats = value == null ? new Material[0] : (Material[]) value.Clone();
				foreach (Material m in mats) {
					if (m != null) {
						m.owner = this;
					}
				}
			}
		}

		// The array is replaced, never changed in place: Instantiate shares it with the copy.
		private void Assign(int index, Material m, bool owned) {
			Material[] next = new Material[Math.Max(mats.Length, index + 1)];
			Array.Copy(mats, next, mats.Length);
			next[index] = m;
			mats = next;
			if (owned && m != null) {
				m.owner = this;
			}
		}

		private Material Own(int index) {
			Material m = index < mats.Length ? mats[index] : null;
			if (m == null) {
				m = new Material(Shader.Find("Diffuse"));
				m.name = "Default-Material (Instance)";
			} else if (ReferenceEquals(m.owner, this)) {
				return m;
			} else {
				m = new Material(m) { name = m.name + " (Instance)" };
			}
			Assign(index, m, true);
			return m;
		}

		internal virtual Bounds LocalBounds() {
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
		}

		// The world box around the local bounds' eight corners.
		public Bounds bounds {
			get {
				Bounds local = LocalBounds();
				Vector3 lo = local.min, hi = local.max;
				Bounds b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++) {
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				}
				return b;
			}
		}
	}

	public sealed class MeshRenderer : Renderer {
	}

	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override Bounds LocalBounds() {
			return sprite != null ? sprite.bounds : base.LocalBounds();
		}
	}

	public sealed class MeshFilter : Component {
		private Mesh shared;

		public Mesh sharedMesh {
			get { return shared; }
			set { shared = value; }
		}

		// As in Unity, reading gives this filter's own copy (or a new empty mesh), made on the first read.
		public Mesh mesh {
			get {
				if (shared == null) {
					shared = new Mesh();
					shared.owner = this;
				} else if (!ReferenceEquals(shared.owner, this)) {
					shared = new Mesh(shared) { name = shared.name + " Instance" };
					shared.owner = this;
				}
				return shared;
			}
			set {
				shared = value;
				if (value != null) {
					value.owner = this;
				}
			}
		}
	}

	// The arrays are copied in and out as in Unity, and never changed in place.
	public sealed class Mesh : Object {
		[NonSerialized]
		internal MeshFilter owner;
		private Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		private Vector2[] uvs = new Vector2[0];
		private Color[] cols = new Color[0];
		private int[] tris = new int[0];
		public Bounds bounds { get; set; }

		public Mesh() {
		}

		internal Mesh(Mesh source) {
			verts = source.verts;
			norms = source.norms;
			uvs = source.uvs;
			cols = source.cols;
			tris = source.tris;
			bounds = source.bounds;
		}

		private static T[] Copy<T>(T[] a) {
			return a == null ? new T[0] : (T[]) a.Clone();
		}

		public Vector3[] vertices {
			get { return Copy(verts); }
			set {
				verts = Copy(value);
				RecalculateBounds();
			}
		}

		public Vector3[] normals {
			get { return Copy(norms); }
			set { norms = Copy(value); }
		}

		public Vector2[] uv {
			get { return Copy(uvs); }
			set { uvs = Copy(value); }
		}

		public Color[] colors {
			get { return Copy(cols); }
			set { cols = Copy(value); }
		}

		public int[] triangles {
			get { return Copy(tris); }
			set { tris = Copy(value); }
		}

		public void Clear(bool keepVertexLayout = true) {
			verts = new Vector3[0];
			norms = new Vector3[0];
			uvs = new Vector2[0];
			cols = new Color[0];
			tris = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds() {
			Bounds b = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in verts) {
				b.Encapsulate(v);
			}
			bounds = b;
		}

		public void MarkDynamic() {
		}

		public void Optimize() {
		}
	}

	// The property bag is replaced on each write, never changed in place: Instantiate shares it with the copy.
	public class Material : Object {
		[NonSerialized]
		internal Renderer owner;
		private Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }

		private Material() {
		}

		public Material(Shader shader) {
			this.shader = shader;
		}

		public Material(Material source) {
			shader = source.shader;
			props = source.props;
			name = source.name;
		}

		private T Get<T>(string kind, string name, T fallback) {
			object value;
			return props.TryGetValue(kind + name, out value) ? (T) value : fallback;
		}

		private void Set(string kind, string name, object value) {
			Dictionary<string, object> next = new Dictionary<string, object>(props);
			next[kind + name] = value;
			props = next;
		}

		public float GetFloat(string propertyName) {
			return Get("f:", propertyName, 0f);
		}

		public void SetFloat(string propertyName, float value) {
			Set("f:", propertyName, value);
		}

		public Color GetColor(string propertyName) {
			return Get("c:", propertyName, propertyName == "_Color" ? Color.white : Color.clear);
		}

		public void SetColor(string propertyName, Color color) {
			Set("c:", propertyName, color);
		}

		public Texture GetTexture(string propertyName) {
			return Get<Texture>("t:", propertyName, null);
		}

		public void SetTexture(string propertyName, Texture texture) {
			Set("t:", propertyName, texture);
		}

		public Vector2 GetTextureOffset(string propertyName) {
			return Get("o:", propertyName, Vector2.zero);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) {
			Set("o:", propertyName, offset);
		}

		public void SetTextureScale(string propertyName, Vector2 scale) {
			Set("s:", propertyName, scale);
		}

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture {
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset {
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale {
			get { return Get("s:", "_MainTex", Vector2.one); }
			set { SetTextureScale("_MainTex", value); }
		}

		public bool SetPass(int pass) {
			return true;
		}
	}

	public sealed class Shader : Object {
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, Matrix4x4> globalMatrices = new Dictionary<string, Matrix4x4>();

		private Shader() {
		}

		// Any name gives a blank shader of that name, the same one each time.
		public static Shader Find(string name) {
			Shader shader;
			if (!found.TryGetValue(name, out shader) || shader == null) {
				shader = new Shader();
				shader.name = name;
				found[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) {
			globalMatrices[propertyName] = mat;
		}

		public static Matrix4x4 GetGlobalMatrix(string propertyName) {
			Matrix4x4 mat;
			return globalMatrices.TryGetValue(propertyName, out mat) ? mat : Matrix4x4.identity;
		}
	}

	public class Texture : Object {
		internal int w, h;
		// Allocated on the first write, so a large placeholder costs nothing until drawn into.
		internal Color[] pixels;

		public virtual int width {
			get { return w; }
		}

		public virtual int height {
			get { return h; }
		}

		internal Color[] Pixels {
			get { return pixels ?? (pixels = new Color[w * h]); }
		}
	}

	public sealed class Texture2D : Texture {
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) {
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			w = Math.Max(0, width);
			h = Math.Max(0, height);
		}

		// Coordinates outside the texture repeat, as with Unity's default wrap mode.
		private int Index(int x, int y) {
			return ((y % h + h) % h) * w + (x % w + w) % w;
		}

		public Color GetPixel(int x, int y) {
			return pixels == null || w == 0 || h == 0 ? Color.clear : pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color) {
			if (w > 0 && h > 0) {
				Pixels[Index(x, y)] = color;
			}
		}

		public Color[] GetPixels() {
			return pixels != null ? (Color[]) pixels.Clone() : new Color[w * h];
		}

		public void SetPixels(Color[] colors) {
			if (colors != null) {
				Array.Copy(colors, Pixels, Math.Min(colors.Length, w * h));
			}
		}

		public void Apply() {
		}

		// Copies from RenderTexture.active's pixels; where there are none the area becomes clear.
		public void ReadPixels(Rect source, int destX, int destY) {
			RenderTexture from = RenderTexture.active;
			Color[] src = from != null ? from.pixels : null;
			if (src == null && pixels == null) {
				return;
			}
			int sx = (int) source.x, sy = (int) source.y, sw = (int) source.width, sh = (int) source.height;
			for (int j = 0; j < sh; j++) {
				for (int i = 0; i < sw; i++) {
					int dx = destX + i, dy = destY + j, x = sx + i, y = sy + j;
					if (dx >= 0 && dy >= 0 && dx < w && dy < h) {
						bool inside = src != null && x >= 0 && y >= 0 && x < from.w && y < from.h;
						Pixels[dy * w + dx] = inside ? src[y * from.w + x] : Color.clear;
					}
				}
			}
		}
	}

	public sealed class RenderTexture : Texture {
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
			w = width;
			h = height;
			this.depth = depth;
			this.format = format;
		}

		public void Release() {
			pixels = null;
		}

		public void DiscardContents() {
			pixels = null;
		}
	}

	public sealed class Sprite : Object {
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		private Sprite() {
		}

		// The pivot is given as a fraction of the rect (0.5, 0.5 = centre) and kept in pixels, as in Unity.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
			Sprite sprite = new Sprite();
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
			if (texture != null) {
				sprite.name = texture.name;
			}
			return sprite;
		}

		public Bounds bounds {
			get {
				float ppu = pixelsPerUnit;
				return new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / ppu, (rect.height * 0.5f - pivot.y) / ppu, 0f),
					new Vector3(rect.width / ppu, rect.height / ppu, 0.2f));
			}
		}
	}

	public sealed class Font : Object {
		private Material fontMaterial;

		public Material material {
			get {
				if (fontMaterial == null) {
					fontMaterial = new Material(Shader.Find("GUI/Text Shader"));
					fontMaterial.name = "Font Material";
				}
				return fontMaterial;
			}
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component {
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float offsetZ { get; set; }
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public float tabSize { get; set; } = 4f;
		public bool richText { get; set; } = true;
		public Color color { get; set; } = Color.white;
	}

	public abstract class GUIElement : Behaviour {
		// The element's rectangle in screen pixels, inside the camera's pixel rect (or the whole screen).
		public Rect GetScreenRect(Camera camera = null) {
			Rect r = ScreenRect(camera != null ? camera.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height));
			return new Rect(Math.Min(r.x, r.x + r.width), Math.Min(r.y, r.y + r.height), Math.Abs(r.width), Math.Abs(r.height));
		}

		internal virtual Rect ScreenRect(Rect screen) {
			return new Rect(0f, 0f, 0f, 0f);
		}

		public bool HitTest(Vector3 screenPosition) {
			return HitTest(screenPosition, null);
		}

		public bool HitTest(Vector3 screenPosition, Camera camera) {
			Rect r = GetScreenRect(camera);
			return screenPosition.x >= r.x && screenPosition.x < r.x + r.width && screenPosition.y >= r.y && screenPosition.y < r.y + r.height;
		}
	}

	public sealed class GUITexture : GUIElement {
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }

		// Position is in viewport units; the x/y scale is a fraction of the screen, centred on the position.
		internal override Rect ScreenRect(Rect s) {
			Vector3 p = transform.position, k = transform.localScale;
			Rect inset = pixelInset;
			return new Rect(s.x + (p.x - k.x * 0.5f) * s.width + inset.x, s.y + (p.y - k.y * 0.5f) * s.height + inset.y,
				k.x * s.width + inset.width, k.y * s.height + inset.height);
		}
	}

	public sealed class GUIText : GUIElement {
		private Material textMaterial;
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Vector2 pixelOffset { get; set; }

		public Material material {
			get {
				if (textMaterial == null) {
					textMaterial = font != null ? new Material(font.material) : new Material(Shader.Find("GUI/Text Shader"));
				}
				return textMaterial;
			}
		}

		// An approximate box: 0.6 font size per character of the longest line, one font size per line,
		// placed by the anchor at the viewport position plus the pixel offset. Size 0 means 13, the default.
		internal override Rect ScreenRect(Rect s) {
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) {
				longest = Math.Max(longest, line.Length);
			}
			float size = fontSize > 0 ? fontSize : 13f, w = longest * size * 0.6f, h = lines.Length * size;
			int column = (int) anchor % 3, row = (int) anchor / 3;
			Vector3 p = transform.position;
			float x = s.x + p.x * s.width + pixelOffset.x, y = s.y + p.y * s.height + pixelOffset.y;
			return new Rect(x - w * column * 0.5f, y - h * (1f - row * 0.5f), w, h);
		}
	}

	public static class GL {
		public const int LINES = 1, TRIANGLE_STRIP = 5;
		private static readonly Stack<Matrix4x4> stack = new Stack<Matrix4x4>();
		public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;

		public static void PushMatrix() {
			stack.Push(modelview);
		}

		public static void PopMatrix() {
			if (stack.Count > 0) {
				modelview = stack.Pop();
			}
		}

		public static void MultMatrix(Matrix4x4 mat) {
			modelview = modelview * mat;
		}

		public static void Begin(int mode) {
		}

		public static void End() {
		}

		public static void Vertex3(float x, float y, float z) {
		}

		public static void Color(Color c) {
		}
	}

	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) {
		}

		public static void DrawCube(Vector3 center, Vector3 size) {
		}

		public static void DrawWireCube(Vector3 center, Vector3 size) {
		}

		public static void DrawIcon(Vector3 center, string name, bool allowScaling = true) {
		}

		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) {
		}
	}

	public static class Graphics {
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null) {
		}
	}

	public sealed class GUIStyle {
		private static readonly GUIStyle noStyle = new GUIStyle();

		public static GUIStyle none {
			get { return noStyle; }
		}
	}

	public static class GUI {
		// True in the frame a touch is released inside the rect, in GUI coordinates (y down from the top).
		public static bool Button(Rect position, Texture image, GUIStyle style) {
			foreach (Touch touch in Input.touches) {
				float x = touch.position.x, y = Screen.height - touch.position.y;
				if (touch.phase == TouchPhase.Ended && x >= position.xMin && x < position.xMax && y >= position.yMin && y < position.yMax) {
					return true;
				}
			}
			return false;
		}
	}

	public sealed class Event {
		public static Event current { get; set; } = new Event(EventType.repaint);
		public EventType type { get; set; }

		public Event(EventType type) {
			this.type = type;
		}
	}

	// No particles; the play state and time follow Time.time. Playing starts the first time the state is
	// read on an active object.
	public sealed class ParticleSystem : Component {
		[NonSerialized]
		private bool begun, playing, paused;
		[NonSerialized]
		private float elapsed, mark;
		public float duration { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public bool loop { get; set; } = true;

		// Playing starts again when the object is activated, as with Unity's play on awake.
		internal void Reactivate() {
			begun = false;
			elapsed = 0f;
		}

		private void Advance() {
			if (!begun && gameObject != null && gameObject.activeInHierarchy) {
				begun = true;
				playing = true;
				mark = Time.time;
			}
			if (playing && !paused) {
				elapsed += Time.time - mark;
			}
			mark = Time.time;
			if (playing && !loop && elapsed >= duration) {
				playing = paused = false;
			}
		}

		public float time {
			get {
				Advance();
				return loop && duration > 0f ? elapsed % duration : Math.Min(elapsed, duration);
			}
		}

		public bool isStopped {
			get {
				Advance();
				return !playing;
			}
		}

		public void Clear(bool withChildren = true) {
		}
	}
}
