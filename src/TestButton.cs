/*
 * Logs one console line for each event raised by the AbstractButton on the same object, so the
 * order in which the button fires enter, press, click, release and drag events can be watched
 * while testing it.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;

public class TestButton : MonoBehaviour {

	void Awake() {
		// If no AbstractButton is attached, GetComponent returns null and the first subscription
		// throws; handlers are added once here and never removed.
		AbstractButton button = GetComponent<AbstractButton>();
		button.Enter += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("Enter");
		};
		button.Exit += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("Exit");
		};
		button.InputDown += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("InputDown");
		};
		button.InputUp += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("InputUp");
		};
		button.InputUpOutside += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("InputUpOutside");
		};
		button.Clicked += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("Clicked");
		};
		button.Pushed += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("Pushed");
		};
		button.Released += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("Released");
		};
		button.DragStart += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("DragStart");
		};
		button.DragStop += delegate(AbstractButton sender, Vector2 position) {
			Debug.Log("DragStop");
		};
	}
	
}
