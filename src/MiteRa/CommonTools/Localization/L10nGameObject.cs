/*
 * Component that registers itself with L10n on Awake and fills its own text components from a
 * localization key and count, or from custom text. The text is formatted with the count,
 * optionally wrapped in a pattern, and written to each text component found on the object.
 * TextMesh Pro components are reached through reflection on their type names, which are resolved
 * once and cached.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace MiteRa.CommonTools.Localization
{
    [AddComponentMenu ("MiteRa/Common Tools/Localization/Game Object")]
    public class L10nGameObject : MonoBehaviour
    {
        [SerializeField]
        private string id;
        [SerializeField]
        private string key;
        [SerializeField]
        private int count;
        [SerializeField, Header ("Text Modifications"), Multiline]
        private string pattern;

        private bool hasCustomText = false;

        #region type management
		
        /// <summary>
        /// Caches misses as null too, so the assembly scan runs once per type name.
        /// </summary>
        private static Dictionary<string, Type> externalTypes = new Dictionary<string, Type> ();
		
        private static Type GetType (string type)
        {
            if (! externalTypes.ContainsKey (type))
            {
                externalTypes [type] = Type.GetType (type, false);
                // An unqualified name is only searched in this assembly, and TextMesh Pro comes in
                // its own, so the loaded assemblies are searched too.
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies ())
                {
                    // The first assembly that defines the type wins; later assemblies are not
                    // consulted once a match is found.
                    if (externalTypes [type] == null)
                    {
                        externalTypes [type] = assembly.GetType (type, false);
                    }
                }
            }
			
            return externalTypes [type];
        }
		
        #endregion type management

        #region lists objects

        // Needs consideration to call always
        void Awake ()
        {
            // Register our own gameObject
            L10n.RegisterGameObject (this);

            // Fills the text from the key at startup.
            this.SetText (null);
        }

        // Needs consideration to call always
        void OnDestroy ()
        {
            // Unregister our own gameObject
            L10n.UnregisterGameObject (this);
        }

        #endregion lists objects

        #region properties
        public string Id { get { return this.id; } }
        public string Key { get { return this.key; } }
        public int Count { get { return this.count; } }
        public bool HasCustomText { get { return this.hasCustomText; } }
        #endregion

        #region methods

        public void SetText (string customText)
        {
            // With no custom text and an empty key, nothing changes, not even the custom-text
            // flag.
            if (customText == null && this.key == string.Empty)
            {
                return;
            }

            // Set before the lookup, so L10n skips this object on later language changes from now
            // on.
            this.hasCustomText = customText != null;

            var value = this.hasCustomText ? customText : L10n.GetText (this.key, this.count, null);
            if (value == null)
            {
                return;
            }

            // Custom text is formatted too, so literal braces must be doubled. With "{0} coins",
            // count 3 and the pattern "Total: {0}", the result is "Total: 3 coins".
            value = string.Format (value, this.count);
            if (! String.IsNullOrEmpty (this.pattern))
            {
                value = string.Format (this.pattern, value);
            }

            // Each text component type present receives the value, not just the first one found.
            if (this.HasComponent<GUIText> ())
            {
                this.GetComponent<GUIText> ().text = value;
            }

            if (this.HasComponent<TextMesh> ())
            {
                this.GetComponent<TextMesh> ().text = value;
            }

            if (this.HasComponent<Text> ())
            {
                this.GetComponent<Text> ().text = value;
            }

            // Reflection lets this run without TextMesh Pro assemblies; GetType then yields null
            // and the block is skipped.
            var type = GetType ("TMPro.TextMeshPro");
            if (type != null)
            {
                UnityEngine.Object obj = this.GetComponent (type);
                if (obj != null)
                {
                    PropertyInfo pInfo = type.GetProperty ("text");
                    if (pInfo != null)
                    {
                        pInfo.SetValue (obj, value, null);
                    }
                }
            }

            type = GetType ("TMPro.TextMeshProUGUI");
            if (type != null)
            {
                UnityEngine.Object obj = this.GetComponent (type);
                if (obj != null)
                {
                    PropertyInfo pInfo = type.GetProperty ("text");
                    if (pInfo != null)
                    {
                        pInfo.SetValue (obj, value, null);
                    }
                }
            }
        }
        #endregion
    }
}
