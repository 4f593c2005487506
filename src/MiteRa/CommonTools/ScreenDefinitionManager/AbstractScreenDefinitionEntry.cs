/*
 * Base UI entry for one screen resolution; assigning Definition calls the UpdateDefinitionDisplay
 * hook that subclasses use to redraw.
 */
using UnityEngine;

namespace MiteRa.CommonTools.ScreenDefinitionManager
{
	public abstract class AbstractScreenDefinitionEntry : MonoBehaviour {
		private Resolution definition;

		internal ScreenDefinitionManager Manager {
			get; set;
		}

		public Resolution Definition { 
			get {
				return definition;
			}
			internal set {
				definition = value;
				UpdateDefinitionDisplay();
			}
		}

		protected virtual void UpdateDefinitionDisplay() {}

		public bool IsCurrentDefinition() {
            return definition.Equals(Screen.currentResolution);
		}

		public void SetAsCurrentDefinition() {
			// Manager must be assigned first, as ScreenDefinitionManager does before it sets
			// Definition.
			Manager.SetCurrentDefinition(this.Definition);
		}
	}
}
