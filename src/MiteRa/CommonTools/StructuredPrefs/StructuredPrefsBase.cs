using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

namespace MiteRa.CommonTools.StructuredPrefs
{
	/// <summary>
	/// Base for settings kept as nested groups inside one JSON text entry; subclasses supply where
	/// that text is stored. Group navigation state is per instance, so callers must return to the
	/// parent or root before relying on the root again.
	/// </summary>
	public abstract class StructuredPrefsBase
	{
		// internal preferences stored as a JSON object
		private JSONObject _prefsJSON = null;

		// stack of groups: contains only groups (JSONObject or JSONArray)
		private ArrayList groupStack = new ArrayList();

		// determines the container used by the type of group currently being manipulated in the stack
		private bool currentGroupIsArray = false;

		// determines whether or not the preferences should be automatically saved after one modification
		// see _StartBatchEdit() and _EndBatchEdit()
		protected bool alwaysSave = true;

		/// <summary>
		/// Name of the storage entry holding the serialized preferences.
		/// </summary>
		protected abstract string PrefsKeyName { get; }

		/// <summary>
		/// Checked once, on first access, to decide between parsing stored text and starting from
		/// an empty object.
		/// </summary>
		protected abstract bool ContainerHasPrefs { get; }

		/// <summary>
		/// Read once when the root is first loaded, then written on every allowed Save.
		/// </summary>
		protected abstract string PrefsString { get; set; }

		protected abstract void DeletePrefsKey ();

		protected StructuredPrefsBase ()
		{
		}

		// Retrieves the internal preferences as a JSON object
		private JSONObject prefsJSONObject {
			get {
				// The root is loaded lazily, so a subclass can be fully set up before its storage
				// is read.
				if (_prefsJSON == null) {
					if (!ContainerHasPrefs) {
						_prefsJSON = new JSONObject ();
					} else {
						_prefsJSON = JSONObject.Parse (PrefsString);
					}
				}

				// While an array is current, this returns null; every object accessor must be
				// guarded by _CurrentGroupIsArray first.
				if (groupStack.Count == 0)
					return _prefsJSON;
				else if (currentGroupIsArray)
					return null;
				else
					return (JSONObject)groupStack [groupStack.Count - 1];
			}
		}

		// Retrieves the internal preferences as a JSON array
		private JSONArray prefsJSONArray {
			get {
				// Returns null at the root or inside an object group, so array accessors depend on
				// the same guard.
				if (_prefsJSON != null && currentGroupIsArray) {
					return (JSONArray)groupStack [groupStack.Count - 1];
				} else {
					return null;
				}
			}
		}

		protected void _DumpPrefs ()
		{
			Debug.Log (PrefsString);
		}

		// Saves the preferences, if allowed by the batch edit setting
		protected void Save (bool force = false)
		{
			// Always serializes the whole root, never just the current group, so a save from a
			// nested group still writes everything.
			// Before anything has loaded the root the stored text is unchanged, so nothing is written.
			if ((alwaysSave || force) && _prefsJSON != null) {
				PrefsString = _prefsJSON.ToString ();
			}
		}

		// Empties the current group
		protected void _DeleteAll ()
		{
			// Clearing an array or a nested object saves; only the root case deletes the stored
			// entry instead.
			if (currentGroupIsArray) {
				prefsJSONArray.Clear ();
				Save ();
			} else {
				prefsJSONObject.Clear ();
				// Only the root deletes the storage key, so an emptied root leaves no stored entry
				// behind.
				if (_CurrentGroupIsRoot)
					DeletePrefsKey ();
				else
					Save ();
			}
		}

		// Deletes a key and its value
		protected void _DeleteKey (string key)
		{
			if (_CurrentGroupIsArray) {
				Debug.LogError ("Current group is an array");
			} else {
				prefsJSONObject.Remove (key);
				Save ();
			}
		}

		// Deletes an index and its value
		protected void _DeleteIndex (int index)
		{
			if (!_CurrentGroupIsArray) {
				Debug.LogError ("Current group is not an array");
			} else {
				prefsJSONArray.Remove (index);
				Save ();
			}
		}

		// Retrieves the boolean value associated to the key in the current group, if existing.
		// Otherwise retrieves the default value.
		protected bool _GetBool (string key, bool defaultValue = false)
		{
			// _HasKey logs an error and gives false when an array is current, so the default is
			// returned then.
			return _HasKey (key) ? prefsJSONObject.GetBoolean (key) : defaultValue;
		}

		// Retrieves the boolean value associated to the index in the current group, if existing.
		// Otherwise retrieves the default value.
		protected bool _GetBool (int index, bool defaultValue = false)
		{
			return _HasIndex (index) ? prefsJSONArray [index].Boolean : defaultValue;
		}

		// Retrieves the float value associated to the key in the current group, if existing.
		// Otherwise retrieves the default value.
		protected float _GetFloat (string key, float defaultValue = 0)
		{
			return _HasKey (key) ? (float)prefsJSONObject.GetNumber (key) : defaultValue;
		}

		// Retrieves the float value associated to the index in the current group, if existing.
		// Otherwise retrieves the default value.
		protected float _GetFloat (int index, float defaultValue = 0)
		{
			return _HasIndex (index) ? (float)prefsJSONArray [index].Number : defaultValue;
		}

		// Retrieves the integer value associated to the key in the current group, if existing.
		// Otherwise retrieves the default value.
		protected int _GetInt (string key, int defaultValue = 0)
		{
			// Floors rather than rounds: a stored -2.5 reads as -3 and 2.9 as 2. Going through
			// float loses precision above 2^24.
			return _HasKey (key) ? Mathf.FloorToInt ((float)prefsJSONObject.GetNumber (key)) : defaultValue;
		}

		// Retrieves the integer value associated to the index in the current group, if existing.
		// Otherwise retrieves the default value.
		protected int _GetInt (int index, int defaultValue = 0)
		{
			// Same flooring and float precision limit as the key overload.
			return _HasIndex (index) ? Mathf.FloorToInt ((float)prefsJSONArray [index].Number) : defaultValue;
		}

		// Retrieves the string value associated to the key in the current group, if existing.
		// Otherwise retrieves the default value.
		protected string _GetString (string key, string defaultValue = "")
		{
			return _HasKey (key) ? prefsJSONObject.GetString (key) : defaultValue;
		}

		// Retrieves the string value associated to the index in the current group, if existing.
		// Otherwise retrieves the default value.
		protected string _GetString (int index, string defaultValue = "")
		{
			return _HasIndex (index) ? prefsJSONArray [index].Str : defaultValue;
		}

		// Returns true if the key was found in the current group, false otherwise
		protected bool _HasKey (string key)
		{
			if (_CurrentGroupIsArray) {
				Debug.LogError ("Current group is an array");
				return false;
			}
			return prefsJSONObject.ContainsKey (key);
		}

		// Renames an existing key in the current group
		protected bool _RenameKey (string oldName, string newName)
		{
			if (!_HasKey (oldName)) {
				Debug.LogError (string.Format ("No key named '{0}' can be found.", oldName));
				return false;
			}
			if (oldName != newName) {
				if (_HasKey (newName)) {
					// A clash with an existing key is refused rather than overwritten, and is
					// logged without the error level.
					Debug.Log (string.Format ("A key named '{0}' already exists.", newName));
					return false;
				}
				// The value is copied under the new name before the old name is removed, so it is
				// never absent. This does not call Save, so the rename persists only on the next
				// save or flush.
				this.prefsJSONObject [newName] = this.prefsJSONObject [oldName];
				this.prefsJSONObject.Remove (oldName);
			}
			return true;
		}

		// Returns true if the index was found in the current group, false otherwise
		protected bool _HasIndex (int index)
		{
			if (!_CurrentGroupIsArray) {
				Debug.LogError ("Current group is not an array");
				return false;
			}
			// Negative or past-the-end indexes are reported as missing rather than throwing.
			return index >= 0 && index < prefsJSONArray.Length;
		}

		// Retrieves the list of keys in the current group, in no particular order
		protected List<string> _Keys {
			get {
				if (_CurrentGroupIsArray) {
					Debug.LogError ("Current group is an array");
					return null;
				}
				List<string> keys = new List<string> ();
				// The order follows the dictionary enumeration, so callers must not rely on it.
				foreach (KeyValuePair<string,JSONValue> pair in prefsJSONObject) {
					keys.Add (pair.Key);
				}
				return keys;
			}
		}

		// Retrieves the length of the current array
		// If the current group is not an array, prints an error message and returns -1
		protected int _Length {
			get {
				if (!_CurrentGroupIsArray) {
					Debug.LogError ("Current group is not an array");
					// -1 marks the misuse case, distinct from an empty array's 0.
					return -1;
				}
				return prefsJSONArray.Length;
			}
		}

		// Sets the value associated to the key in the current group to null
		protected void _SetNull (string key)
		{
			if (_CurrentGroupIsArray)
				Debug.LogError ("Current group is an array");
			else {
				prefsJSONObject.Add (key, new JSONValue (JSONValueType.Null));
				Save ();
			}
		}

		// Sets the value associated to the index in the current group to null
		protected void _SetNull (int index)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				// Unlike _HasIndex, the setters do not check the index, so an index outside the
				// array is passed straight to the array indexer.
				prefsJSONArray [index] = new JSONValue (JSONValueType.Null);
				Save ();
			}
		}

		// Sets the boolean value associated to the key in the current group
		protected void _SetBool (string key, bool value)
		{
			if (_CurrentGroupIsArray)
				Debug.LogError ("Current group is an array");
			else {
				prefsJSONObject.Add (key, value);
				Save ();
			}
		}

		// Sets the boolean value associated to the index in the current group
		protected void _SetBool (int index, bool value)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray [index] = value;
				Save ();
			}
		}

		// Sets the float value associated to the key in the current group
		protected void _SetFloat (string key, float value)
		{
			if (_CurrentGroupIsArray)
				Debug.LogError ("Current group is an array");
			else {
				prefsJSONObject.Add (key, new JSONValue (value));
				Save ();
			}
		}

		// Sets the float value associated to the index in the current group
		protected void _SetFloat (int index, float value)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray [index] = new JSONValue (value);
				Save ();
			}
		}

		// Sets the integer value associated to the key in the current group
		protected void _SetInt (string key, int value)
		{
			if (_CurrentGroupIsArray)
				Debug.LogError ("Current group is an array");
			else {
				prefsJSONObject.Add (key, new JSONValue (value));
				Save ();
			}
		}

		// Sets the integer value associated to the index in the current group
		protected void _SetInt (int index, int value)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray [index] = new JSONValue (value);
				Save ();
			}
		}

		// Sets the string value associated to the key in the current group
		protected void _SetString (string key, string value)
		{
			if (_CurrentGroupIsArray)
				Debug.LogError ("Current group is an array");
			else {
				prefsJSONObject.Add (key, value);
				Save ();
			}
		}

		// Sets the string value associated to the index in the current group
		protected void _SetString (int index, string value)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray [index] = value;
				Save ();
			}
		}

		// Appends a null value at the end of the current array
		protected void _AddNull ()
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray.Add (new JSONValue (JSONValueType.Null));
				Save ();
			}
		}

		// Appends a boolean at the end of the current array
		protected void _AddBool (bool value)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray.Add (value);
				Save ();
			}
		}

		// Appends a float at the end of the current array
		protected void _AddFloat (float value)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray.Add (value);
				Save ();
			}
		}

		// Appends an integer at the end of the current array
		protected void _AddInt (int value)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray.Add (value);
				Save ();
			}
		}

		// Appends a string at the end of the current array
		protected void _AddString (string value)
		{
			if (!_CurrentGroupIsArray)
				Debug.LogError ("Current group is not an array");
			else {
				prefsJSONArray.Add (value);
				Save ();
			}
		}

		// Returns true if the key was found in the current group and if its value is a group (JSONObject), false otherwise
		protected bool _IsGroup (string key)
		{
			return _HasKey (key) && prefsJSONObject [key].Type == JSONValueType.Object;
		}

		// Returns true if the index was found in the current group and if its value is a group (JSONObject), false otherwise
		protected bool _IsGroup (int index)
		{
			return _HasIndex (index) && prefsJSONArray [index].Type == JSONValueType.Object;
		}

		// Returns true if the key was found in the current group and if its value is an array (JSONArray), false otherwise
		protected bool _IsArray (string key)
		{
			return _HasKey (key) && prefsJSONObject [key].Type == JSONValueType.Array;
		}

		// Returns true if the index was found in the current group and if its value is an array (JSONArray), false otherwise
		protected bool _IsArray (int index)
		{
			return _HasIndex (index) && prefsJSONArray [index].Type == JSONValueType.Array;
		}

		// Returns true if the key was found in the current group and if its value is null, false otherwise
		protected bool _IsNull (string key)
		{
			return _HasKey (key) && prefsJSONObject [key].Type == JSONValueType.Null;
		}

		// Returns true if the index was found in the current group and if its value is null, false otherwise
		protected bool _IsNull (int index)
		{
			return _HasIndex (index) && prefsJSONArray [index].Type == JSONValueType.Null;
		}

		// The root group is the preferences object itself
		protected bool _CurrentGroupIsRoot {
			get {
				return (groupStack.Count == 0);
			}
		}

		// The current group is an array if the requested value references a JSONArray
		protected bool _CurrentGroupIsArray {
			get {
				return currentGroupIsArray;
			}
		}

		// The requested value can be one of:
		// - Array: references a JSONArray
		// - Group: references a JSONObject
		// - Boolean: references a JSONBoolean
		// - String: references a JSONString
		// - Number: references a JSONNumber
		// - Null: references a JSONNull
		// - Invalid: references either a non-existing value or an unknown type of JSONValue
		protected StructuredPrefsType _Type (string key)
		{
			if (!_HasKey (key))
				return StructuredPrefsType.Invalid;
			return TypeFromJSONValueType (prefsJSONObject [key].Type);
		}

		// The requested value can be one of:
		// - Array: references a JSONArray
		// - Group: references a JSONObject
		// - Boolean: references a JSONBoolean
		// - String: references a JSONString
		// - Number: references a JSONNumber
		// - Null: references a JSONNull
		// - Invalid: references either a non-existing value or an unknown type of JSONValue
		protected StructuredPrefsType _Type (int index)
		{
			if (!_HasIndex (index))
				return StructuredPrefsType.Invalid;
			return TypeFromJSONValueType (prefsJSONArray [index].Type);
		}

		// Create a new JSONObject or JSONArray and associate it to the requested key in the current group
		// Stores the preferences right away if batch edit is not enabled
		// Returns whether the group has been created or not
		protected bool _CreateGroup (string key, bool createGroupAsArray = false, bool setCurrent = true, bool replaceIfExisting = false)
		{
			// Refuses inside an array, and refuses an existing key unless replacing is asked for;
			// replacing discards the old value.
			if (_CurrentGroupIsArray || (_HasKey (key) && !replaceIfExisting))
				return false;
			if (!_HasKey (key) || replaceIfExisting) {
				if (createGroupAsArray) { // create as array
					prefsJSONObject.Add (key, new JSONArray ());
				} else { // create as object
					prefsJSONObject.Add (key, new JSONObject ());
				}
				Save ();
			}

			// Moving into the new group pushes it onto the stack, so the caller must later call
			// _MoveToParentGroup or _MoveToRoot.
			return setCurrent ? _MoveToGroup (key) : true;
		}

		// Create a new JSONObject or JSONArray and append it to the array of the current group
		// If index < 0 then it adds to the end of the array, otherwise it replaces the value at the given index
		// Stores the preferences right away if batch edit is not enabled
		// Returns whether the group has been created or not
		protected bool _CreateGroupInArray (bool createGroupAsArray = false, bool setCurrent = true, int index = -1)
		{
			if (!_CurrentGroupIsArray) {
				return false;
			}

			// A negative index appends; the new last position, Length - 1, is then used to enter
			// the group.
			if (index < 0) {
				if (createGroupAsArray) { // create as array
					prefsJSONArray.Add (new JSONArray ());
				} else { // create as object
					prefsJSONArray.Add (new JSONObject ());
				}
				index = prefsJSONArray.Length - 1;
			} else {
				// A non-negative index overwrites the existing slot and does not extend the array.
				if (createGroupAsArray) { // create as array
					prefsJSONArray [index] = new JSONArray ();
				} else { // create as object
					prefsJSONArray [index] = new JSONObject ();
				}
			}

			Save ();

			return setCurrent ? _MoveToGroup (index) : true;
		}

		// Makes the group at key the current group
		// Any modification is done into this group
		// Returns false if no group is found at the given key
		protected bool _MoveToGroup (string key)
		{
			if (_HasKey (key)) {
				JSONValue val = prefsJSONObject.GetValue (key);
				// Only arrays and objects can be entered; scalar, null or missing values leave the
				// stack unchanged and return false.
				switch (val.Type) {
				case JSONValueType.Array:
					groupStack.Add (val.Array);
					currentGroupIsArray = true;
					return true;
				case JSONValueType.Object:
					groupStack.Add (val.Obj);
					currentGroupIsArray = false;
					return true;
				}
			}
			return false;
		}

		// Makes the group at index the current group
		// Any modification is done into this group
		// Returns false if no group is found at the given index
		protected bool _MoveToGroup (int index)
		{
			if (_HasIndex (index)) {
				JSONValue val = prefsJSONArray [index];
				switch (val.Type) {
				case JSONValueType.Array:
					groupStack.Add (val.Array);
					currentGroupIsArray = true;
					return true;
				case JSONValueType.Object:
					groupStack.Add (val.Obj);
					currentGroupIsArray = false;
					return true;
				}
			}
			return false;
		}

		// Makes the parent group the current group, as if the current group was exited
		protected void _MoveToParentGroup ()
		{
			// Throws at the root, where the stack is empty; callers must only pop after a
			// successful move.
			groupStack.RemoveAt (groupStack.Count - 1);
			// The kind of the current group is re-derived from the new top of the stack, and is
			// false at the root.
			currentGroupIsArray = groupStack.Count > 0 && groupStack [groupStack.Count - 1] is JSONArray;
		}

		// Removes all items from the stack so that the root group is the current group
		protected void _MoveToRoot ()
		{
			groupStack.Clear ();
			currentGroupIsArray = false;
		}

		// Prevents the Save() method from doing anything, optimizes when editing several values
		protected void _StartBatchEdit ()
		{
			// While off, the setters change memory only; nothing is stored until _EndBatchEdit or
			// _Flush.
			alwaysSave = false;
		}

		// Re-enables the Save() method so that every set or delete operation saves the preferences right away
		// If saveImmediately is true, saves the preferences right away
		protected void _EndBatchEdit (bool saveImmediately = true)
		{
			// Re-enabled before saving, so the plain Save call is not blocked.
			alwaysSave = true;
			if (saveImmediately) {
				Save ();
			}
		}

		// Saves the preferences right away, even during a batch edit
		protected void _Flush ()
		{
			Save (true);
		}

		/// <summary>
		/// Any JSON type not listed maps to Invalid.
		/// </summary>
		static StructuredPrefsType TypeFromJSONValueType (JSONValueType type)
		{
			switch (type) {
			case JSONValueType.Array:
				return StructuredPrefsType.Array;
			case JSONValueType.Object:
				return StructuredPrefsType.Group;
			case JSONValueType.Boolean:
				return StructuredPrefsType.Boolean;
			case JSONValueType.String:
				return StructuredPrefsType.String;
			case JSONValueType.Number:
				return StructuredPrefsType.Number;
			case JSONValueType.Null:
				return StructuredPrefsType.Null;
			}
			return StructuredPrefsType.Invalid;
		}
	}
}
