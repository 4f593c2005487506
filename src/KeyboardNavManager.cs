using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Very simple controller for keyboard/gamepad navigation in GUI.
///
/// Just put it in your scene, and Do It Yourself.
/// Each time you want to display and interact with a set of GUI components, do the following :
/// - create a new clean map in the manager through the CreateMap() and ActiveMap = ... methods
/// - define all valid "moves", i.e. nearest neighboors in each direction for all of your GUI elements
/// - set the active element
/// Now, upon arrow key (or gamepad hat) press, we'll use your definitions to change the active element.
///
/// Maps enable to save multiple definitions, if you have multiple GUIs (e.g. a menu screen and another one
/// displaying only a score or something). Only the active map can change the active element.
///
/// Components used in routes definitions and held as the active one "interact" with keyboard/gamepad in a
/// specific but very common way, so make sure to use Custom X Button components, or anything compatible.
/// </summary>
public class KeyboardNavManager : MonoBehaviour {
	/// <summary>
	/// Raised with the active map's name and the old and new focused components; the old one can be
	/// null.
	/// </summary>
	public delegate void ActiveComponentChangedHandler(string map, Component oldActiveComponent, Component newActiveComponent);
	public delegate void MapRemovedHandler(string map, string newActiveMap);


	/// <summary>
	/// Singleton class. Obtain it with GetInstance.
	/// </summary>
	public static KeyboardNavManager GetInstance () {
		// Created lazily on a persistent object so the manager survives scene loads.
		if (singleInstance == null) {
			GameObject obj = new GameObject();
			DontDestroyOnLoad(obj);
			singleInstance = obj.AddComponent<KeyboardNavManager>();
		}
		return singleInstance;
	}
	static KeyboardNavManager singleInstance = null;

	/// <summary>
	/// Right after removing a map, the handler is triggered with the removed map and
	/// the map that is now the active one.
	/// </summary>
	public event MapRemovedHandler MapRemoved;

	/// <summary>
	/// Handler for active component change event; occurs each time the active component of the active map is changed.
	/// </summary>
	public event ActiveComponentChangedHandler ActiveComponentChanged;

	/// <summary>
	/// Enumeration of destinations for a given component, when moving in each direction.
	/// </summary>
	private class KeyboardNavDestinations {
		public Component up;
		public Component down;
		public Component right;
		public Component left;

		/// <summary>
		/// Argument order is up, left, down, right, matching AddRoute, not the field order.
		/// </summary>
		public KeyboardNavDestinations (Component up, Component left, Component down, Component right) {
			this.up = up;
			this.down = down;
			this.right = right;
			this.left = left;
		}
	}

	/// <summary>
	/// Single nav map holder
	/// </summary>
	private class KeyboardNavMap {
		// Valid elements for this map
		public Dictionary<Component, KeyboardNavDestinations> map = new Dictionary<Component, KeyboardNavDestinations>();
		// Last active component
		public Component activeComponent = null;
	}
	private Dictionary<string, KeyboardNavMap> maps;
	private string activeMap;

	private void Awake () {
		// A second copy placed in a scene destroys itself so only one instance handles input.
		if (singleInstance != null && singleInstance != this) {
			Destroy(gameObject);
			return;
		}
		singleInstance = this;

		maps = new Dictionary<string, KeyboardNavMap>();
		activeMap = null;
	}

	#region Map management
	/// <summary>
	/// Returns true if the given map exists (whether it is active or not).
	/// </summary>
	public bool HasMap (string map) { return maps.ContainsKey(map); }

	/// <summary>
	/// Create a map. If the map is already there, nothing happens.
	/// You can specify if the map must be activated (optional, recommended but true by default).
	/// </summary>
	public void CreateMap (string map, bool setActive = true) {
		if (!maps.ContainsKey(map)) maps[map] = new KeyboardNavMap();
		if (setActive) ActiveMap = map;
	}

	/// <summary>
	/// Remove the given menu from the manager. Removing the active menu causes:
	/// - any other available menu is activated
	/// - if no other available menu, no menu is actived
	/// </summary>
	public void RemoveMap (string map) {
		if (maps.ContainsKey(map)) {
			maps.Remove(map);

			// We just removed the active map
			if (ActiveMap == map) {
				// Falls back to whichever map the dictionary enumerates first; that order is not
				// guaranteed.
				if (maps.Count > 0) {
					var keys = maps.Keys.GetEnumerator();
					keys.MoveNext();
					ActiveMap = keys.Current;
				} else {
					// The field is set directly because the ActiveMap setter ignores null.
					activeMap = null;
				}
			}

			if (MapRemoved != null) {
				// Raised after the new active map is chosen, so the second argument is the map now
				// active or null.
				MapRemoved(map, ActiveMap);
			}
		}
	}

	/// <summary>
	/// Reset (so empty it) the given menu.
	/// </summary>
	public void ClearMap (string map) {
		if (maps.ContainsKey(map)) {
			maps[map].map.Clear();
			maps[map].activeComponent = null;
		}
	}
	#endregion



	#region Manual configuration
	/// <summary>
	/// Add the given routes to the given map.
	/// A route defines where the focus should go, when a moved is done in a given direction.
	/// Up, down, left and right are one frame neighboors of the "source", the element from which you want the
	/// focus to move in each direction.
	/// </summary>
	public void AddRoute (string map, Component source, Component up = null, Component left = null, Component down = null, Component right = null) {
		// Throws if the map was never created. Re-adding a source replaces its routes.
		maps[map].map[source] = new KeyboardNavDestinations(up, left, down, right);

		// First routeline added => we need an active element
		if (map == ActiveMap && ActiveComponent == null) {
			ActiveComponent = source;
		}
	}

	/// <summary>
	/// Returns the active component in the given map.
	/// </summary>
	public Component GetActiveComponent (string map) {
		return (map != null && maps.ContainsKey(map)) ? maps[map].activeComponent : null;
	}
	public T GetActiveComponent<T>() where T : Component {
		return ActiveComponent as T;
	}

	public Component ActiveComponent {
		get { return GetActiveComponent(ActiveMap); }
		set {
			// Ignored when null, when no map is active, when unchanged, or when the component has
			// no routes in the active map; only real changes raise the event.
			if (value != null
				&& ActiveMap != null
				&& maps[ActiveMap].activeComponent != value
				&& maps[ActiveMap].map.ContainsKey(value)) {
				Component oldActiveComponent = maps[ActiveMap].activeComponent;
				maps[ActiveMap].activeComponent = value;
				if (ActiveComponentChanged != null) {
					ActiveComponentChanged(ActiveMap, oldActiveComponent, value);
				}
			}
		}
	}
	#endregion



	#region Active map management
	/// <summary>
	/// Change the active map.
	/// Setting ActiveMap to the same value has no effect (in particular, calling many time
	/// ClearMap and CreateMap do not lead to any event).
	/// </summary>
	public string ActiveMap {
		get { return activeMap; }
		set {
			// Unknown or null names are ignored and the current map stays active.
			if (value != null && maps.ContainsKey(value)) {
				activeMap = value;

				// Inactive components have no active component any more.
				foreach (var pair in maps) {
					// Leaving a map drops its focus, so returning to it starts with no active
					// component until one is set again.
					if (pair.Key != activeMap) {
						pair.Value.activeComponent = null;
					}
				}
			}
		}
	}
	#endregion



	#region Input events management
	private void Update () {
		if (ActiveMap != null && ActiveComponent != null) {
			KeyboardNavMap map = maps[ActiveMap];
			if (map.activeComponent != null) {
				KeyboardNavDestinations dest = map.map[map.activeComponent];

				Component newActiveComponent = null;
				// Only one direction is taken per frame, checked in the order up, down, left,
				// right.
				if (Input.GetButtonDown("Nav Up") && dest.up != null && isComponentEnabled(dest.up)) {
					newActiveComponent = dest.up;
				} else if (Input.GetButtonDown("Nav Down") && dest.down != null && isComponentEnabled(dest.down)) {
					newActiveComponent = dest.down;
				} else if (Input.GetButtonDown("Nav Left") && dest.left != null && isComponentEnabled(dest.left)) {
					newActiveComponent = dest.left;
				} else if (Input.GetButtonDown("Nav Right") && dest.right != null && isComponentEnabled(dest.right)) {
					newActiveComponent = dest.right;
				}

				if (newActiveComponent != null) {
					ActiveComponent = newActiveComponent;
				}
			}
		}
	}

	private static bool isComponentEnabled (Component component) {
		// In debug builds disabled targets are still reachable; components that are not behaviours
		// always count as enabled.
		if (Debug.isDebugBuild || !(component is Behaviour)) return true;
		return (component as Behaviour).enabled;
	}
	#endregion
}
