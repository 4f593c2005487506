// Part of the plain stand-in of the Unity engine (UnityEngine) that runs the game's scripts under Mono:
// the object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour), Unity messages
// found by name, Invoke and coroutines, Instantiate and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		internal bool destroyPending;
		private string objectName = "";
		private static int nextInstanceId = 1;
		private readonly int instanceId = nextInstanceId++;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() {
			return instanceId;
		}

		internal static bool IsAlive(Object o) {
			return (object) o != null && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = !IsAlive(a), bNull = !IsAlive(b);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return IsAlive(o);
		}

		public override bool Equals(object other) {
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) {
				return false;
			}
			return this == o;
		}

		public override int GetHashCode() {
			return instanceId;
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj) {
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t) {
			if (!IsAlive(obj) || obj.destroyPending) {
				return;
			}
			if (t > 0f) {
				EngineHost.ScheduleDestroy(obj, Time.time + t);
				return;
			}
			obj.destroyPending = true;
			EngineHost.pendingDestroys.Add(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (IsAlive(obj)) {
				obj.DestroyNow();
			}
		}

		internal virtual void DestroyNow() {
			destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if (target is Component) {
				go = ((Component) target).gameObject;
			}
			if (go != null) {
				go.transform.root.gameObject.keptOnLoad = true;
			}
		}

		public static Object Instantiate(Object original) {
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T) Cloner.Clone(original, null, null);
		}

		public static Object FindObjectOfType(Type type) {
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T) FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type) {
			List<Object> result = new List<Object>();
			foreach (GameObject go in EngineHost.sceneObjects.ToArray()) {
				if (!go.destroyed && go.activeInHierarchy) {
					if (type.IsInstanceOfType(go)) {
						result.Add(go);
					}
					foreach (Component c in go.components) {
						if (!c.destroyed && type.IsInstanceOfType(c)) {
							result.Add(c);
						}
					}
				}
			}
			// As in Unity, the array is of the type asked for, so that `as T[]` gives it.
			Object[] array = (Object[]) Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), result.Count);
			result.CopyTo(array);
			return array;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			Object[] found = FindObjectsOfType(typeof(T));
			T[] result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keptOnLoad;
		internal bool isAsset;
		private bool active = true;
		private Transform ownTransform;

		/// <summary>
		/// Any int is accepted here, while Unity accepts only layers 0 to 31 and reports an error
		/// for others.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag that is not defined in its
		/// tag list is set.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, false) {
		}

		public GameObject(string name, params Type[] components) : this(name, false) {
			foreach (Type type in components) {
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool asset) {
			this.name = name;
			isAsset = asset;
			ownTransform = new Transform();
			ownTransform.AttachTo(this);
			components.Add(ownTransform);
			if (!asset) {
				EngineHost.sceneObjects.Add(this);
			}
		}

		public Transform transform {
			get { return ownTransform; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get {
				if (!active || isAsset) {
					return false;
				}
				Transform parent = ownTransform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public void SetActive(bool value) {
			if (active == value) {
				return;
			}
			bool wasActive = activeInHierarchy;
			List<GameObject> wasOn = wasActive ? ownTransform.HierarchyObjects(false) : null;
			active = value;
			if (wasActive && !activeInHierarchy) {
				EngineHost.DeactivateObjects(wasOn);
			} else if (!wasActive && activeInHierarchy) {
				EngineHost.ActivateObjects(ownTransform.HierarchyObjects(false));
			}
		}

		internal void SetActiveQuiet(bool value) {
			active = value;
		}

		public T AddComponent<T>() where T : Component {
			return (T) AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (!require.m_Type0.IsAbstract && GetComponent(require.m_Type0) == null) {
					AddComponent(require.m_Type0);
				}
			}
			Component component = (Component) Activator.CreateInstance(type, true);
			component.AttachTo(this);
			components.Add(component);
			if (!isAsset) {
				EngineHost.Register(component);
				if (activeInHierarchy) {
					EngineHost.Activate(component);
				}
			}
			return component;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() {
			return (T) (object) GetComponent(typeof(T));
		}

		public T[] GetComponents<T>() {
			List<T> result = new List<T>();
			foreach (Component c in components) {
				if (!c.destroyed && c is T) {
					result.Add((T) (object) c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() {
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> result = new List<T>();
			foreach (GameObject go in ownTransform.HierarchyObjects(includeInactive)) {
				result.AddRange(go.GetComponents<T>());
			}
			return result.ToArray();
		}

		/// <summary>
		/// Only whole names are compared, so a name containing '/' is not treated as a path from a
		/// root as in Unity. When several objects match, the first live, active one in creation
		/// order is returned.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in EngineHost.sceneObjects) {
				if (!go.destroyed && go.activeInHierarchy && go.name == name) {
					return go;
				}
			}
			return null;
		}

		internal override void DestroyNow() {
			if (destroyed) {
				return;
			}
			ownTransform.SetParentQuiet(null);
			DestroyTree();
		}

		private void DestroyTree() {
			bool wasActive = activeInHierarchy;
			foreach (Transform child in ownTransform.Children()) {
				child.gameObject.DestroyTree();
			}
			foreach (Component c in components.ToArray()) {
				EngineHost.Unregister(c, wasActive);
				c.destroyed = true;
			}
			destroyed = true;
			EngineHost.sceneObjects.RemoveAll(o => ReferenceEquals(o, this));
		}
	}

	public class Component : Object {
		private GameObject owner;

		internal void AttachTo(GameObject go) {
			owner = go;
		}

		public GameObject gameObject {
			get { return owner; }
		}

		public Transform transform {
			get { return owner.transform; }
		}

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public Component GetComponent(Type type) {
			return owner.GetComponent(type);
		}

		public T GetComponent<T>() {
			return owner.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return owner.GetComponents<T>();
		}

		public T GetComponentInChildren<T>() {
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return owner.GetComponentsInChildren<T>(false);
		}

		internal override void DestroyNow() {
			// Destroying a Transform destroys its whole GameObject here, while Unity refuses and
			// logs an error instead.
			if (this is Transform) {
				owner.DestroyNow();
				return;
			}
			EngineHost.Unregister(this, owner.activeInHierarchy);
			owner.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component {
		private bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) {
					return;
				}
				isEnabled = value;
				if (!gameObject.isAsset && gameObject.activeInHierarchy && !destroyed) {
					EngineHost.EnabledChanged(this, value);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized]
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// A coroutine starts here even when the GameObject is inactive, while Unity logs an error
		/// and does not start it.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine coroutine = new Coroutine(this, routine);
			coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in coroutines) {
				c.finished = true;
			}
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time) {
			EngineHost.invokes.Add(new EngineHost.Invocation(this, methodName, Time.time + time, -1f));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			EngineHost.invokes.Add(new EngineHost.Invocation(this, methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke() {
			EngineHost.invokes.RemoveAll(i => ReferenceEquals(i.target, this));
		}
	}

	public class YieldInstruction {
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		private readonly IEnumerator routine;
		internal object waitFor;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready(bool endOfFrame) {
			if (waitFor is WaitForEndOfFrame) {
				return endOfFrame;
			}
			if (endOfFrame) {
				return false;
			}
			if (waitFor is Coroutine) {
				return ((Coroutine) waitFor).finished;
			}
			if (waitFor is AsyncOperation) {
				return ((AsyncOperation) waitFor).isDone;
			}
			if (waitFor is WWW) {
				return ((WWW) waitFor).isDone;
			}
			return true;
		}

		internal void Step() {
			bool more;
			try {
				more = routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) {
				finished = true;
				owner.coroutines.Remove(this);
				return;
			}
			waitFor = routine.Current;
		}
	}

	public class ScriptableObject : Object {
		internal void Enable() {
			EngineHost.SendMessage(this, "Awake");
			EngineHost.SendMessage(this, "OnEnable");
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;

		/// <summary>
		/// Only the one-type form exists here. Unity's attribute also has constructors for two and
		/// three types, stored in m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) {
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) {
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) {
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : Attribute {
	}

	internal sealed class RefComparer : IEqualityComparer<object> {
		internal static readonly RefComparer Instance = new RefComparer();

		public new bool Equals(object a, object b) {
			return ReferenceEquals(a, b);
		}

		public int GetHashCode(object o) {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
		}
	}

	// Instantiate: a deep copy of a GameObject tree (serialized fields only, references inside the tree
	// pointed at the copy), or a field copy of any other object.
	internal static class Cloner {
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (!Object.IsAlive(original)) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = original as GameObject;
			if (original is Component) {
				sourceRoot = ((Component) original).gameObject;
			}
			if (sourceRoot == null) {
				Object copy = (Object) Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(RefComparer.Instance));
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) {
					((ScriptableObject) copy).Enable();
				}
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.Instance);
			List<GameObject> sources = sourceRoot.transform.HierarchyObjects(true);
			foreach (GameObject source in sources) {
				GameObject copy = new GameObject(source.name, false);
				copy.layer = source.layer;
				copy.tag = source.tag;
				map[source] = copy;
				map[source.transform] = copy.transform;
				copy.SetActiveQuiet(source.activeSelf);
			}
			foreach (GameObject source in sources) {
				GameObject copy = (GameObject) map[source];
				foreach (Component c in source.components) {
					if (!(c is Transform) && !c.destroyed) {
						Component cc = (Component) Activator.CreateInstance(c.GetType(), true);
						cc.AttachTo(copy);
						copy.components.Add(cc);
						map[c] = cc;
					}
				}
			}
			foreach (GameObject source in sources) {
				foreach (Component c in source.components) {
					if (!c.destroyed) {
						CopyFields(c, map[c], map);
					}
				}
				Transform parent = source.transform.parent;
				if (source != sourceRoot && parent != null) {
					((Transform) map[source.transform]).SetParentQuiet((Transform) map[parent]);
				}
			}
			GameObject root = (GameObject) map[sourceRoot];
			root.name = sourceRoot.name + "(Clone)";
			root.transform.localPosition = position ?? sourceRoot.transform.position;
			root.transform.localRotation = rotation ?? sourceRoot.transform.rotation;
			root.transform.localScale = sourceRoot.transform.localScale;
			foreach (GameObject copy in root.transform.HierarchyObjects(true)) {
				foreach (Component c in copy.components) {
					EngineHost.Register(c);
				}
			}
			if (root.activeInHierarchy) {
				EngineHost.ActivateObjects(root.transform.HierarchyObjects(false));
			}
			return (Object) map[original];
		}

		private static FieldInfo[] Fields(Type type) {
			FieldInfo[] fields;
			if (!fieldCache.TryGetValue(type, out fields)) {
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component); t = t.BaseType) {
					bool engineType = t.Assembly == typeof(Object).Assembly;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (engineType ? !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral : Serialized(f)) {
							list.Add(f);
						}
					}
				}
				fields = list.ToArray();
				fieldCache[type] = fields;
			}
			return fields;
		}

		internal static bool Serialized(FieldInfo f) {
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) {
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// A serializable class is made with its default constructor, or without one when it has none, as
		// Unity's serialization does.
		internal static object NewSerializable(Type type) {
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map) {
			foreach (FieldInfo f in Fields(source.GetType())) {
				f.SetValue(target, CopyValue(f.GetValue(source), map, f.DeclaringType.Assembly == typeof(Object).Assembly));
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map, bool engineField) {
			// A null value stays null in the copy, while Unity's serialization gives an empty
			// array or list, or a new instance of a [Serializable] class, for such a field.
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) {
				return value;
			}
			if (value is Object) {
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			if (engineField) {
				return value;
			}
			Type type = value.GetType();
			if (type.IsArray) {
				Array source = (Array) value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) {
					copy.SetValue(CopyValue(source.GetValue(i), map, false), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList) Activator.CreateInstance(type);
				foreach (object item in (IList) value) {
					copy.Add(CopyValue(item, map, false));
				}
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType) {
				object copy = NewSerializable(type);
				CopyFields(value, copy, map);
				return copy;
			}
			// A value of any other type, such as a Dictionary or a class without [Serializable],
			// is passed on by reference, so the copy shares it with the original. Unity does not
			// serialize such fields, so the copy keeps its own initial value.
			return value;
		}
	}
}
