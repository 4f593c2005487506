/*
 * Keeps a structured preferences tree from StructuredPrefsBase as one string under a single
 * PlayerPrefs key, and exposes it through static members. The overrides here map the base class's
 * storage hooks onto PlayerPrefs: key name, existence check, string get and set, and deletion.
 * Every static accessor forwards to the matching underscored member of one lazily created
 * instance. Because all callers go through that one object, whatever state it keeps between calls
 * is shared by all of them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace MiteRa.CommonTools.StructuredPrefs
{
    public class StructuredPlayerPrefs : StructuredPrefsBase
    {
        /// <summary>
        /// Created on the first read of gi and then reused for the rest of the process; it is a
        /// plain object, not a component, so it needs no scene.
        /// </summary>
        private static StructuredPlayerPrefs _singleInstance = null;

        public static StructuredPlayerPrefs gi
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new StructuredPlayerPrefs();
                }
                return _singleInstance;
            }
        }



        // PlayerPrefs string
        protected override string PrefsKeyName
        {
            // Every stored value lives in the string under this one key, so changing the key
            // leaves earlier saved data unread under the old one.
            get { return "com.mitera.structuredprefs"; }
        }

        protected override bool ContainerHasPrefs
        {
            // Checks only that the key exists, whatever string it holds.
            get { return PlayerPrefs.HasKey(PrefsKeyName); }
        }

        protected override string PrefsString
        {
            // Get and set map directly onto PlayerPrefs.GetString and SetString for the one key,
            // with no caching in this class.
            get { return PlayerPrefs.GetString(PrefsKeyName); }
            set { PlayerPrefs.SetString(PrefsKeyName, value); }
        }

        protected override void DeletePrefsKey()
        {
            // Removes the whole stored string at once, not a single entry.
            PlayerPrefs.DeleteKey(PrefsKeyName);
        }


        // Static accessors

        public static void DumpPrefs()
        {
            // Each static member reads gi, so the first call to any of them creates the instance.
            gi._DumpPrefs();
        }

        public static bool AlwaysSave
        {
            // Only exposes the instance's alwaysSave field; how that flag is used is up to the
            // base class.
            get { return gi.alwaysSave; } set { gi.alwaysSave = value; }
        }

        public static void DeleteAll()
        {
            gi._DeleteAll();
        }

        public static void DeleteKey(string key)
        {
            // Key overloads and index overloads pass their argument through untouched; no
            // validation or lookup happens in this class.
            gi._DeleteKey(key);
        }

        public static void DeleteIndex(int index)
        {
            gi._DeleteIndex(index);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            // These defaults (false, 0.0f, 0, empty string) are what gets forwarded when a caller
            // omits the argument.
            return gi._GetBool(key, defaultValue);
        }

        public static bool GetBool(int index, bool defaultValue = false)
        {
            return gi._GetBool(index, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0.0f)
        {
            return gi._GetFloat(key, defaultValue);
        }

        public static float GetFloat(int index, float defaultValue = 0.0f)
        {
            return gi._GetFloat(index, defaultValue);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return gi._GetInt(key, defaultValue);
        }

        public static int GetInt(int index, int defaultValue = 0)
        {
            return gi._GetInt(index, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return gi._GetString(key, defaultValue);
        }

        public static string GetString(int index, string defaultValue = "")
        {
            return gi._GetString(index, defaultValue);
        }

        public static bool HasKey(string key)
        {
            return gi._HasKey(key);
        }

        public static bool RenameKey(string oldName, string newName)
        {
            return gi._RenameKey(oldName, newName);
        }

        public static bool HasIndex(int index)
        {
            return gi._HasIndex(index);
        }

        public static List<string> Keys
        {
            // Returns the instance's list as it is; nothing here copies it.
            get { return gi._Keys; }
        }

        public static int Length
        {
            get { return gi._Length; }
        }

        public static void SetNull(string key)
        {
            gi._SetNull(key);
        }

        public static void SetNull(int index)
        {
            gi._SetNull(index);
        }

        public static void SetBool(string key, bool value)
        {
            gi._SetBool(key, value);
        }

        public static void SetBool(int index, bool value)
        {
            gi._SetBool(index, value);
        }

        public static void SetFloat(string key, float value)
        {
            gi._SetFloat(key, value);
        }

        public static void SetFloat(int index, float value)
        {
            gi._SetFloat(index, value);
        }

        public static void SetInt(string key, int value)
        {
            gi._SetInt(key, value);
        }

        public static void SetInt(int index, int value)
        {
            gi._SetInt(index, value);
        }

        public static void SetString(string key, string value)
        {
            gi._SetString(key, value);
        }

        public static void SetString(int index, string value)
        {
            gi._SetString(index, value);
        }

        public static void AddNull()
        {
            gi._AddNull();
        }

        public static void AddBool(bool value)
        {
            gi._AddBool(value);
        }

        public static void AddFloat(float value)
        {
            gi._AddFloat(value);
        }

        public static void AddInt(int value)
        {
            gi._AddInt(value);
        }

        public static void AddString(string value)
        {
            gi._AddString(value);
        }

        public static bool IsGroup(string key)
        {
            return gi._IsGroup(key);
        }

        public static bool IsGroup(int index)
        {
            return gi._IsGroup(index);
        }

        public static bool IsArray(string key)
        {
            return gi._IsArray(key);
        }

        public static bool IsArray(int index)
        {
            return gi._IsArray(index);
        }

        public static bool IsNull(string key)
        {
            return gi._IsNull(key);
        }

        public static bool IsNull(int index)
        {
            return gi._IsNull(index);
        }

        public static bool CurrentGroupIsRoot
        {
            get { return gi._CurrentGroupIsRoot; }
        }

        public static bool CurrentGroupIsArray
        {
            get { return gi._CurrentGroupIsArray; }
        }

        public static StructuredPrefsType Type(string key)
        {
            return gi._Type(key);
        }

        public static StructuredPrefsType Type(int index)
        {
            return gi._Type(index);
        }

        /// <summary>
        /// createGroupAsArray false, setCurrent true and replaceIfExisting false are filled in here
        /// before forwarding, so editing them changes every caller that omits them.
        /// </summary>
        public static bool CreateGroup(string key, bool createGroupAsArray = false, bool setCurrent = true, bool replaceIfExisting = false)
        {
            return gi._CreateGroup(key, createGroupAsArray, setCurrent, replaceIfExisting);
        }

        public static bool CreateGroupInArray(bool createGroupAsArray = false, bool setCurrent = true, int index = -1)
        {
            // index defaults to -1 and is forwarded as it is.
            return gi._CreateGroupInArray(createGroupAsArray, setCurrent, index);
        }

        public static bool MoveToGroup(string key)
        {
            return gi._MoveToGroup(key);
        }

        public static bool MoveToGroup(int index)
        {
            return gi._MoveToGroup(index);
        }

        public static void MoveToParentGroup()
        {
            gi._MoveToParentGroup();
        }

        public static void MoveToRoot()
        {
            gi._MoveToRoot();
        }

        public static void StartBatchEdit()
        {
            gi._StartBatchEdit();
        }

        public static void EndBatchEdit(bool saveImmediately = true)
        {
            // saveImmediately defaults to true here and is forwarded unchanged.
            gi._EndBatchEdit(saveImmediately);
        }


        public static void Flush()
        {
            gi._Flush();
        }
    }
}
