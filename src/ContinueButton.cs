/*
 * Clicking this button finds the scene's GameManager, asks it to load the level that follows a
 * win, and starts random music.
 */
using UnityEngine;

using MiteRa.CommonTools.Controllers;

public class ContinueButton : AbstractButton
{
    protected override void Awake()
    {
        base.Awake();
        Clicked += OnButtonClicked;
    }

    void OnButtonClicked(AbstractButton sender, Vector2 position)
    {
        GameManager gameManager = GameObject.FindObjectOfType<GameManager>();

        gameManager.LoadOnWinLevel();
        MusicProducer.PlayRandom(false);
    }
}
