/*
 * Component whose LoadScene sends its serialized scene name through LoadingManager, so the loading
 * scene is shown first.
 */
using UnityEngine;

namespace MiteRa.CommonTools.SceneTools
{
	[AddComponentMenu("MiteRa/Common Tools/Scene Tools/Scene Loader")]
	public class SceneLoader : MonoBehaviour {
        public virtual void LoadScene() {
            LoadingManager.SceneToLoad = sceneToLoad;
        } 
   
        [SerializeField] private string sceneToLoad;
        public string SceneToLoad { get { return this.sceneToLoad; } }
	}
}
