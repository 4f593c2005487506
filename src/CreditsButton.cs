/*
 * Each click flips creditsDisplayed, sends the new state as an analytics event, and inverts the
 * active state of every listed object.
 */
using UnityEngine;
using System.Collections.Generic;

using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Tracking;

public class CreditsButton : AbstractButton
{
    public List<GameObject> toggledGameObjects = null;

    private bool creditsDisplayed = false;

    protected override void Awake()
    {
        base.Awake();
        Clicked += OnButtonClicked;
    }

	void OnButtonClicked(AbstractButton sender, Vector2 position)
	{
        creditsDisplayed = !creditsDisplayed;
		GoogleAnalytics.SendEventWithBooleanValue("ui_action", "toggle_credits", "displayed", creditsDisplayed);
        foreach (GameObject go in toggledGameObjects)
        {
            // Each object's own state is flipped rather than set from creditsDisplayed, so the
            // list can hold objects that show and hide in turn.
            go.SetActive(!go.activeSelf);
        }
    }
}
