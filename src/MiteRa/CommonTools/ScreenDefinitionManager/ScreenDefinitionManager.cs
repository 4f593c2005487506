/*
 * Lists every resolution the screen reports, with one instantiated entry for each, and applies an
 * entry's resolution in fullscreen when asked.
 */
using UnityEngine;

namespace MiteRa.CommonTools.ScreenDefinitionManager
{
	[AddComponentMenu("MiteRa/Common Tools/Screen/Screen Definition Manager")]
	public class ScreenDefinitionManager : MonoBehaviour {
		[Header("List controls")]
		public Transform entryContainer;
		public AbstractScreenDefinitionEntry entryPrefab;
		
		Resolution[] availableResolutions;
		
		private void Awake() {
			this.availableResolutions = Screen.resolutions;
		}
		
		private void Start() {
			foreach (Resolution res in this.availableResolutions) {
                AbstractScreenDefinitionEntry entry = Instantiate(entryPrefab) as AbstractScreenDefinitionEntry;
    			// Passing false keeps the prefab's local layout under the container.
    			entry.transform.SetParent(this.entryContainer, false);
                // Manager is set before Definition so the entry is wired when its display hook
                // runs.
                entry.Manager = this;
    			entry.Definition = res;
			}
		}
		
		public void SetCurrentDefinition(Resolution res) {
			Screen.SetResolution(res.width, res.height, true, res.refreshRate);
		}
	}
}
