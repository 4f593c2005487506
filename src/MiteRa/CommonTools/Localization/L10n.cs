/*
 * Static localization hub. The language comes from PlayerPrefs or from the system language,
 * limited to the accepted list in the "L10n-config" resource. Text is looked up in an
 * "L10n-{language}" database asset, falling back to "L10n-default". L10nGameObjects register
 * themselves, optionally under a unique id. Changing Language drops the cached database, re-texts
 * registered objects that show no custom text, and calls LanguageChanged on every L10nBehaviour
 * the scene search finds.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace MiteRa.CommonTools.Localization
{
    public static class L10n
    {
        #region databases

        static L10nDatabase _defaultDatabase;
        static L10nDatabase defaultDatabase
        {
            get
            {
                if (_defaultDatabase == null)
                {
                    // If the asset is missing, the field stays null and the load is retried on the
                    // next access.
                    _defaultDatabase = Resources.Load<L10nDatabase> ("L10n-default");
                }

                return _defaultDatabase;
            }
        }

        static L10nDatabase _currentDatabase;
        static L10nDatabase currentDatabase
        {
            get
            {
                if (_currentDatabase == null)
                {
                    // Cached until the Language setter clears it. "default" reuses the default
                    // database instead of loading it twice.
                    var language = Language;

                    if (language == "default")
                    {
                        _currentDatabase = defaultDatabase;
                    }
                    else
                    {
                        _currentDatabase = Resources.Load<L10nDatabase> (string.Format ("L10n-{0}", language));
                    }
                }

                return _currentDatabase;
            }
        }

        #endregion

        #region languages

        static List<string> _acceptedLanguages = null;
        public static List<string> acceptedLanguages
        {
            get
            {
                LoadConfig ();
                return _acceptedLanguages;
            }
        }

        static string _defaultLanguage = "en";

        private static void LoadConfig ()
        {
            if (_acceptedLanguages == null)
            {
                // Set before reading the file, so the config is read at most once; without a
                // config file, the list stays empty and the default language stays "en".
                _acceptedLanguages = new List<string> ();

                var configFile = Resources.Load<TextAsset> ("L10n-config");
                if (configFile != null)
                {
                    var config = JSONObject.Parse (configFile.text);
                    var accepted = config ["accepted"].Array;
                    foreach (JSONValue language in accepted)
                    {
                        // Non-string entries and repeats are skipped.
                        if (language.Type == JSONValueType.String && _acceptedLanguages.IndexOf (language.Str) < 0)
                        {
                            _acceptedLanguages.Add (language.Str);
                        }
                    }

                    if (config.ContainsKey ("default"))
                    {
                        _defaultLanguage = config ["default"].Str;
                    }
                }
            }
        }

        #endregion

        #region registered localizable objects

        static LinkedList<L10nGameObject> localizableObjects = new LinkedList<L10nGameObject> ();
        static Dictionary<string, L10nGameObject> localizableObjectsWithID = new Dictionary<string, L10nGameObject> ();

        // Needs consideration not to invoke this more than once
        public static void RegisterGameObject (L10nGameObject obj)
        {
            // Ids must be unique among registered objects. Registering the same object again is
            // harmless, but a different object under an existing id throws.
            if (! string.IsNullOrEmpty (obj.Id))
            {
                if (localizableObjectsWithID.ContainsKey (obj.Id))
                {
                    var obj2 = localizableObjectsWithID [obj.Id];
                    if (obj2 != obj)
                    {
                        throw new InvalidOperationException ();
                    }
                }
                else
                {
                    localizableObjectsWithID [obj.Id] = obj;
                }
            }

            if (! localizableObjects.Contains (obj))
            {
                localizableObjects.AddLast (obj);
            }
        }

        // Needs consideration not to invoke this more than once
        public static void UnregisterGameObject (L10nGameObject obj)
        {
            if (! string.IsNullOrEmpty (obj.Id))
            {
                // Removes whatever object is stored under this id.
                localizableObjectsWithID.Remove (obj.Id);
            }

            localizableObjects.Remove (obj);
        }

        #endregion

        public static string Language
        {
            get
            {
                // A stored preference is returned as is. Otherwise, the system language is mapped
                // to an ISO code. Suppose it maps to "fr" and the accepted list is ["en", "es"]:
                // the result is "default".
                if (PlayerPrefs.HasKey ("language"))
                {
                    return PlayerPrefs.GetString ("language");
                }
                else
                {
                    var language = StringTools.SystemToISOLanguage (Application.systemLanguage, "default");
                    if (language != "default" && acceptedLanguages.IndexOf (language) < 0)
                    {
                        language = "default";
                    }

                    return language;
                }
            }

            set
            {
                // An empty value, or one equal to the current language, changes nothing. An
                // unaccepted value is stored as "default", and the refresh still runs.
                if (value != string.Empty && Language != value)
                {
                    if (value != "default" && acceptedLanguages.IndexOf (value) < 0)
                    {
                        value = "default";
                    }
                    PlayerPrefs.SetString ("language", value);
                    // Forces currentDatabase to load the new language's asset on its next use.
                    _currentDatabase = null;

                    UpdateRegisteredGameObjects ();
                    UpdateL10nBehaviours ();
                }
            }
        }

        public static string DefaultLanguage
        {
            get
            {
                LoadConfig ();
                return _defaultLanguage;
            }
        }

        /// <summary>
        /// Count 0 is passed for plural selection.
        /// </summary>
        public static string GetText(string key, string defaultValue = null)
        {
            return L10n.GetText (key, 0, defaultValue);
        }

        public static string GetText(string key, int count, string defaultValue = null)
        {
            string text = null;

            if (currentDatabase != null)
            {
                // On a missing key, the current database returns defaultValue. So when
                // defaultValue is non-null, the default database is only reached if the current
                // one is absent or the entry has no form matching count.
                text = currentDatabase.GetText (key, count, defaultValue);
            }

            if (text == null)
            {
                text = defaultDatabase == null ? defaultValue : defaultDatabase.GetText (key, count, defaultValue);
            }

            return text;
        }

        public static void SetTextFromKey(string objectID, string key, int count, string defaultValue = null)
        {
            // The text is resolved once, so it is marked as custom and later language changes
            // leave it alone.
            L10n.SetCustomText (objectID, L10n.GetText (key, count, defaultValue));
        }

        public static void SetCustomText(string objectID, string text)
        {
            // An unknown id is silently ignored.
            var obj = GetGameObject (objectID);
            if (obj != null)
            {
                obj.SetText (text);
            }
        }

        #region private methods

        private static void UpdateRegisteredGameObjects ()
        {
            foreach (L10nGameObject obj in localizableObjects)
            {
                if (! obj.HasCustomText)
                {
                    // Passing null makes each object look up its own key again in the new
                    // language.
                    obj.SetText (null);
                }
            }
        }

        private static void UpdateL10nBehaviours ()
        {
            // Searches the scene on each change, so behaviours need no registration.
            var objs = UnityEngine.Object.FindObjectsOfType<L10nBehaviour>();
            foreach (L10nBehaviour obj in objs)
            {
                obj.LanguageChanged ();
            }
        }

        #endregion

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public static L10nGameObject GetGameObject (string id)
        {
            if (localizableObjectsWithID.ContainsKey (id))
                return localizableObjectsWithID [id];

            return null;
        }
    }
}
