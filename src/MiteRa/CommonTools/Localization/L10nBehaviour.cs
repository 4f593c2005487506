/*
 * Base component; L10n calls LanguageChanged on each instance it finds after the language changes.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Localization
{
    public class L10nBehaviour : MonoBehaviour
    {
        public L10nBehaviour()
        {
        }

        public virtual void LanguageChanged()
        {
        }
    }
}
