/*
 * Language button component: SwitchToTargetLanguage sets L10n.Language to its target, then
 * recolors every switcher so only the one matching the current language shows the selected color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiteRa.CommonTools.Localization
{
	[AddComponentMenu ("MiteRa/Common Tools/Localization/Switcher")]
	public class L10nSwitcher : MonoBehaviour
	{
		[SerializeField, Header ("Colors")]
		private Graphic targetGraphic; //If empty, the component will change its own graphic.
		[SerializeField]
		private string targetLanguage = "default";
		[SerializeField]
		private Color selectedLanguageColor = Color.green;
		[SerializeField]
		private Color otherLanguageColor = Color.white;

        void Awake()
        {
            this.SetColor();
        }

        public void SwitchToTargetLanguage ()
        {
            L10n.Language = this.targetLanguage;
            SetSwitcherColors();
 
        }

        private void SetColor()
        {
            // Uses this object's own Graphic when no target is set.
            var graphicToColor = this.targetGraphic == null ? this.GetComponent<Graphic>() : this.targetGraphic;
            if (graphicToColor != null)
            {
                // If the target language is not accepted, L10n stores "default" instead, so this
                // switcher shows the other color unless its target is "default".
                graphicToColor.color = L10n.Language == this.targetLanguage ? this.selectedLanguageColor : this.otherLanguageColor;
            }
        }

        private static void SetSwitcherColors()
        {
            // Every switcher is recolored, because the previously selected one must lose its
            // color.
            L10nSwitcher[] objectsToUpdate = FindObjectsOfType<L10nSwitcher>();
            foreach (L10nSwitcher o in objectsToUpdate)
            {
                o.SetColor();
            }
        }
	}
}
