/*
 * Loads scenes in two steps. Setting SceneToLoad stores the target and loads the "Loading" scene.
 * That scene's LoadingManager then loads the target asynchronously and feeds its progress to the
 * loading bar's _Phase.
 */
using UnityEngine;
using System.Collections;
using MiteRa.CommonTools;

public class LoadingManager : MonoBehaviour
{
	static string sceneToLoad;
	
	public static string SceneToLoad {
		set {
			sceneToLoad = value;
			Application.LoadLevel("Loading");
		}
	}
	
	public Renderer loadingBarRenderer;

	void Start() {
		if (sceneToLoad != null) {
			StartCoroutine(StartLoading());
		}
	}
	
	IEnumerator StartLoading() {
		AsyncOperation async = Application.LoadLevelAsync(sceneToLoad);
		
		// While activation is held back, Unity stops progress at 0.9 and isDone stays false, so
		// the loop breaks at 0.9 and only then allows activation.
		async.allowSceneActivation = false;
		
		while (!async.isDone) {
			loadingBarRenderer.material.SetFloat("_Phase", async.progress);
			if (async.progress >= 0.9f) {
				break;
			}
			yield return null;
		}
		
		async.allowSceneActivation = true;
		yield return async;
	}
}
