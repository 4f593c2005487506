/*
 * Until world 1 counts as complete, loads its first unfinished level instead of the button's
 * normal destination. Otherwise the base class handles the click. Awake also configures rating and
 * reports the app launch.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Rating;

public class PlayButton : LoadLevelButton
{
	private GameManager gameManager;
	
	protected override void Awake()
	{
		base.Awake();
		
		gameManager = GameObject.FindObjectOfType(typeof(GameManager)) as GameManager;
		
		// Setup rating
		string ratingKeyName = string.Empty;
		MiteRa.CommonTools.Rating.Rater.Setup(ratingKeyName, 0f, 0, 7, 2f, false);
		MiteRa.CommonTools.Rating.Rater.AppLaunched(false);
	}
	
	protected bool IsFirstWorldComplete
	{
		get
		{
			// Without the saved "LevelStars" key, world 1 counts as incomplete whatever
			// GameManager would report.
			return PlayerPrefs.HasKey("LevelStars")
					&& gameManager.IsWorldComplete(1);
		}
	}
	
	#region Messages
	protected override void OnButtonClicked(AbstractButton button, Vector2 position)
	{
		// Special case for 1st world, select 1st unfinished mission
		bool letStandardStuffHandleButtonClick = true;
		if (!IsFirstWorldComplete)
		{
			string levelKey = gameManager.GetWorldFirstUnfinishedLevel(1);
			// A null or empty key falls back to the base click handling.
			if ((levelKey != null) && (levelKey != string.Empty))
			{
				letStandardStuffHandleButtonClick = false;
				LoadLevel(levelKey);
			}
		}
		if (letStandardStuffHandleButtonClick)
		{
			base.OnButtonClicked(button, position);
		}
	}
	#endregion // Messages
}
