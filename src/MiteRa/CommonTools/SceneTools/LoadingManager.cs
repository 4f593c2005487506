/*
 * Shows a loading scene: setting SceneToLoad stores the target and opens "Loading", whose
 * LoadingManager loads the target in the background and feeds progress to a material.
 */
using System.Collections;
using UnityEngine;

namespace MiteRa.CommonTools.SceneTools
{
	[AddComponentMenu("MiteRa/Common Tools/Scene Tools/Loading Manager")]
	public class LoadingManager : MonoBehaviour {
		private static string sceneToLoad;
		[SerializeField] private Material loadingBarMaterial;
		[SerializeField] private float minDisplayTime;
		
		public static string SceneToLoad {
			set {
				sceneToLoad = value;
				Application.LoadLevel("Loading");
			}
		}
		
		public static void LoadWithoutLoadingScreen(string scene) {
			Application.LoadLevel(scene);
		}

		private float startTime;

		protected virtual void Start() {
			startTime = Time.realtimeSinceStartup;
			if (sceneToLoad != null)
				StartCoroutine(StartLoading());
			else
				StartCoroutine(StartLoading(Application.loadedLevel + 1));
		}

		protected virtual void OnDestroy() {
			this.loadingBarMaterial.SetFloat("_Phase", 0);
		}
		
		protected IEnumerator StartLoading(int levelIndex = -1) {
			AsyncOperation async = levelIndex < 0 ? Application.LoadLevelAsync(sceneToLoad) : Application.LoadLevelAsync(levelIndex);
			async.allowSceneActivation = false;
			while (!async.isDone) {
				this.loadingBarMaterial.SetFloat("_Phase", async.progress);
				// Progress stops at 0.9 while activation is off, so only this break ends the loop;
				// with minDisplayTime 2, a load ready at 0.5 s waits until past 2 s.
				if (Time.realtimeSinceStartup - startTime > minDisplayTime && async.progress >= 0.9f)
					break;
				yield return new WaitForEndOfFrame();
			}
			async.allowSceneActivation = true;
		}
	}
}
