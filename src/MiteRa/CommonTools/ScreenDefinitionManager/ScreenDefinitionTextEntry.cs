/*
 * Text entry that shows a resolution and, when Definition is assigned, colors itself by whether it
 * matches the current screen resolution.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiteRa.CommonTools.ScreenDefinitionManager
{
	[RequireComponent(typeof(Text))]
	[AddComponentMenu("MiteRa/Common Tools/Screen/Screen Definition Entry")]
	public class ScreenDefinitionTextEntry : AbstractScreenDefinitionEntry {
		[Header("Colors")]
		public Color currentDefinitionColor = Color.green;
		public Color otherDefinitionColor = Color.white;

        protected override void UpdateDefinitionDisplay () {
            base.UpdateDefinitionDisplay();

            this.GetComponent<Text>().color = IsCurrentDefinition() ? currentDefinitionColor : otherDefinitionColor;
            string text = string.Format("{0} x {1} px", Definition.width, Definition.height);
            // A zero refresh rate is left out: "1920 x 1080 px" instead of "1920 x 1080 px @ 60
            // Hz".
            if (Definition.refreshRate != 0)
                text += string.Format(" @ {0} Hz", Definition.refreshRate);
            GetComponent<Text>().text = text;
        }
	}
}
