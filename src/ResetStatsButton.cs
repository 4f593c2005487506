/*
 * Deletes the saved "LevelStars" PlayerPrefs key whenever the button is clicked.
 */
using MiteRa.CommonTools.Controllers;
using UnityEngine;

public class ResetStatsButton : AbstractButton 
{
    protected override void Awake()
    {
        base.Awake();
        Clicked += delegate
        {
            PlayerPrefs.DeleteKey("LevelStars");
        };
    }
}
