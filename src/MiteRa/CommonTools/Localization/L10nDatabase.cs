/*
 * Localization asset holding entries of keyed texts. When the asset is enabled, the entries are
 * baked into a dictionary keyed by key. Each entry holds forms that each cover a count range, and
 * the first form whose range contains the count supplies the text.
 */
using UnityEngine;
using System.Collections.Generic;
using MiteRa.CommonTools.RangedNumbers;

namespace MiteRa.CommonTools.Localization
{
    public class L10nDatabase : ScriptableObject
    {
        public List<L10nEntry> entries;

        private Dictionary<string, L10nEntry> bakedEntries;

        private void OnEnable ()
        {
            if (entries != null)
            {
                this.bakedEntries = new Dictionary<string, L10nEntry> (entries.Count);
                foreach (var entry in entries)
                {
                    // Two entries with the same key make Add throw.
                    this.bakedEntries.Add (entry.key, entry);
                }
            }
        }

        public string GetText (string key, int count, string defaultValue = null)
        {
            if (this.bakedEntries.ContainsKey (key))
            {
                return this.bakedEntries [key].GetText (count);
            }

            // L10n treats this return value as a miss.
            return defaultValue;
        }
    }

    [System.Serializable]
    public class L10nEntry
    {
        public string key;
        public List<L10nEntryForm> forms;

        public string GetText (int count)
        {
            // The list order decides which form wins when ranges overlap. If no form matches, null
            // lets L10n fall back to the default database.
            foreach (var form in forms)
            {
                if (form.MatchesCount (count))
                {
                    return form.text;
                }
            }

            return null;
        }
    }

    [System.Serializable]
    public class L10nEntryForm
    {
        public string number;
        public string text;

        private NumberRange numberRange;

        public bool MatchesCount (int count)
        {
            if (this.numberRange == null)
            {
                // Parsed on first use and cached. The field is private and not marked for
                // serialization, so Unity does not save it.
                this.numberRange = NumberRange.RangeFromString (this.number);
            }

            return this.numberRange.Contains (count);
        }
    }
}
