/*
 * On click, opens the configured URL through the platform and reports it to analytics as an
 * open_URL action.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Tracking;

public class URLButton : AbstractButton {
	
	public string URL;
	
	protected override void Awake () {
		base.Awake();	
		Clicked += OnButtonClicked;
	}
	
	void OnButtonClicked (AbstractButton sender, Vector2 position) {
		if (URL != string.Empty) { 
			Application.OpenURL(URL);
			GoogleAnalytics.SendEvent("ui_action", "open_URL", URL);
		}
	}
	
}
