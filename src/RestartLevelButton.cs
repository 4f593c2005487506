/*
 * On click, reloads the current level through the scene's GameManager and then starts a random
 * music track.
 */
using MiteRa.CommonTools.Controllers;
using UnityEngine;

public class RestartLevelButton : AbstractButton
{
    protected override void Awake()
    {
        base.Awake();
        Clicked += OnButtonClicked;
    }

    void OnButtonClicked(AbstractButton button, Vector2 position)
    {
        var manager = FindObjectOfType<GameManager>();
        manager.ReloadLevel();
        MusicProducer.PlayRandom();
    }
}
