/*
 * Sets up the options screen. Each lever gets its stored state and a click handler, and only the
 * indicator named after that state is made visible. Clicks toggle every indicator of that kind.
 * When the screen is opened from the pause screen, all other cameras are deactivated and sound and
 * back button switch to pause mode. Back then reactivates those cameras and destroys the parent
 * object.
 */
using System.Collections.Generic;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Controllers.Activators;
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
	public Camera optionsCamera;
	public SoundsLeverButton soundsButton;
	public MusicLeverButton musicButton;
	public LanguageButton languageButton;
	public LoadPreviousLevelButton backButton;
	
	private List<Camera> disabledCameras;
	
	#region Messages
	protected void Awake()
	{
		// Sounds
		soundsButton.IsUp = SoundManager.FxMutedOptions;
		soundsButton.Clicked += OnSoundsLeverClicked;
		SoundsIndicator[] soundsIndicators = GameObject.FindObjectsOfType(typeof(SoundsIndicator)) as SoundsIndicator[];
		foreach (SoundsIndicator soundsIndicator in soundsIndicators)
		{
			// Up means muted. With IsUp true, only the object named "options-sounds-off" is
			// visible and every other SoundsIndicator is hidden.
			soundsIndicator.Visible = (soundsIndicator.name == (soundsButton.IsUp ? "options-sounds-off" : "options-sounds-on"));
		}
		
		// Music
		musicButton.IsUp = SoundManager.MusicMutedOptions;
		musicButton.Clicked += OnMusicLeverClicked;
		MusicIndicator[] musicIndicators = GameObject.FindObjectsOfType(typeof(MusicIndicator)) as MusicIndicator[];
		foreach (MusicIndicator musicIndicator in musicIndicators)
		{
			musicIndicator.Visible = (musicIndicator.name == (musicButton.IsUp ? "options-music-off" : "options-music-on"));
		}
		
		// Language	
		string selectedLanguage = L10n.Language;
		languageButton.Language = selectedLanguage;
		languageButton.Clicked += OnLanguageSwitchClicked;
		LanguageIndicator[] languageIndicators = GameObject.FindObjectsOfType(typeof(LanguageIndicator)) as LanguageIndicator[];
		foreach (LanguageIndicator languageIndicator in languageIndicators)
		{
			// Only the indicator whose name ends with the current L10n.Language stays visible.
			languageIndicator.Visible = (languageIndicator.name == ("options-lang-" + selectedLanguage));
		}
		
		if (GameManager.PauseScreenDisplayed)
		{
			SoundManager.pauseMode = true;
			backButton.pauseMode = true;
			backButton.Clicked += OnBackToPause;
			// Cleared while options are open; OnBackToPause sets it back.
			GameManager.PauseScreenDisplayed = false;
			
			foreach (Camera camera in Camera.allCameras)
			{
				if (camera != optionsCamera)
				{
					// Disable every camera but the options camera
					if (disabledCameras == null)
					{
						disabledCameras = new List<Camera>();
					}
					// The deactivated cameras are recorded so that exactly these are reactivated
					// later.
					camera.gameObject.SetActive(false);
					disabledCameras.Add(camera);
				}
			}
			
			SoundManager.SetFxGroupMute("options", false, true);
		}
	}
	
	private void OnSoundsLeverClicked(AbstractButton sender, Vector2 position)
	{
		SoundsIndicator[] soundsIndicators = GameObject.FindObjectsOfType(typeof(SoundsIndicator)) as SoundsIndicator[];
		foreach (SoundsIndicator soundsIndicator in soundsIndicators)
		{
			// Every indicator is toggled. Because Awake left exactly the matching one visible, a
			// toggle swaps which state shows.
			soundsIndicator.ToggleDisplay();
		}
	}
	
	private void OnMusicLeverClicked(AbstractButton sender, Vector2 position)
	{
		MusicIndicator[] musicIndicators = GameObject.FindObjectsOfType(typeof(MusicIndicator)) as MusicIndicator[];
		foreach (MusicIndicator musicIndicator in musicIndicators)
		{
			musicIndicator.ToggleDisplay();
		}
	}
	
	private void OnLanguageSwitchClicked(AbstractButton sender, Vector2 position)
	{
		LanguageIndicator[] languageIndicators = GameObject.FindObjectsOfType(typeof(LanguageIndicator)) as LanguageIndicator[];
		foreach (LanguageIndicator languageIndicator in languageIndicators)
		{
			languageIndicator.ToggleDisplay();
		}
	}
	
	private void OnBackToPause(AbstractButton sender, Vector2 position)
	{
		if (disabledCameras != null)
		{
			foreach (Camera camera in disabledCameras)
			{
				if (camera != optionsCamera)
				{
					camera.gameObject.SetActive(true);
				}
			}
		}
		
		// Destroys the whole parent object of the options screen and returns to the pause state.
		Destroy(transform.parent.gameObject);
		GameManager.PauseScreenDisplayed = true;
		SoundManager.pauseMode = false;
	}
	#endregion // Messages
}
