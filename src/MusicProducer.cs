/*
 * Keeps one music player alive across level loads. The first instance persists, registers its
 * AudioSource and applies its play-on-awake settings. Later instances apply their own settings to
 * that survivor and then destroy themselves. Static calls act on the survivor, and
 * currentlyPlayingMusicIndex records the current track. After each load, the player takes over the
 * submarine's listener role and follows its position.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioListener))]
[RequireComponent(typeof(AudioSource))]
public class MusicProducer : MonoBehaviour
{
	public enum MusicSelection { Random, Specific }

	#region Members
	public List<MusicProducerItem> items;
	public bool playOnAwake = false;
	public MusicSelection playOnAwakeSelection = MusicSelection.Specific;
	public string playOnAwakeSpecificKey;
	
	private static MusicProducer singleInstance = null;
	
	/// <summary>
	/// -1 means nothing is playing; the Play methods set it and Stop resets it.
	/// </summary>
	private int currentlyPlayingMusicIndex = -1;
	
	private Transform trackedController;
	#endregion // Members
	
	#region Messages
	protected void Awake()
	{
		if (singleInstance == null)
		{
			singleInstance = this;
		}
		else
		{
			// Apply settings, as this one won't survive a level change
			ApplySettingsFromControllerInstance(this);
			
			// The duplicate is removed immediately, and the return skips its registration and
			// submarine setup.
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		SoundManager.AddMusicSource(audio);
		ApplySettingsFromControllerInstance(this);
		
		SetupOnSubmarine();
	}
	
	private void SetupOnSubmarine()
	{
		SubmarineController submarine = GameObject.FindObjectOfType(typeof(SubmarineController)) as SubmarineController;
		if (submarine != null)
		{
			// Removing the submarine's AudioListener leaves this object's listener to hear the
			// scene from the submarine's position.
			Destroy(submarine.GetComponent<AudioListener>());
			trackedController = submarine.transform;
		}
		else
		{
			trackedController = null;
			transform.position = Vector3.zero;
		}
		// Update reads trackedController without a null check, so it is disabled when no submarine
		// exists.
		enabled = (trackedController != null);
	}
	
	protected void OnLevelWasLoaded(int level)
	{
		SetupOnSubmarine();
	}

	protected void Update()
	{
		transform.position = trackedController.position;
	}
	
	private static void ApplySettingsFromControllerInstance(MusicProducer instance)
	{
		if (instance.playOnAwake)
		{
			switch (instance.playOnAwakeSelection)
			{
				case MusicSelection.Specific:
				PlaySpecific(instance.playOnAwakeSpecificKey);
				break;
				case MusicSelection.Random:
				PlayRandom();
				break;
			}
		}
	}
	#endregion // Messages
	
	#region Accessors
	public static void PlayRandom(bool restartIfPlayingSameMusic = false)
	{
		if (singleInstance == null)
			return;
		
		// The upper bound is exclusive; with 3 items, the index is 0, 1 or 2.
		int index = Random.Range(0, singleInstance.items.Count);
		// When the pick matches the current track and no restart is asked for, nothing happens;
		// the pick is not rerolled.
		if (restartIfPlayingSameMusic || (index != singleInstance.currentlyPlayingMusicIndex))
		{
			singleInstance.currentlyPlayingMusicIndex = index;
			singleInstance.Play(singleInstance.items[singleInstance.currentlyPlayingMusicIndex].musicClip);
		}
	}

	public static void PlaySpecific(string key)
	{
		if (singleInstance == null)
			return;
		
		for (int i = 0; i < singleInstance.items.Count; i++)
		{
			MusicProducerItem item = singleInstance.items[i];
			if (item.key == key)
			{
				// The first item with a matching key wins. An already-playing key is not
				// restarted, and an unknown key leaves playback unchanged.
				if (singleInstance.currentlyPlayingMusicIndex != i)
				{
					singleInstance.currentlyPlayingMusicIndex = i;
					singleInstance.Play(item.musicClip);
				}
				break;
			}
		}
	}
	
	public static void Stop()
	{
		if (singleInstance != null)
		{
			singleInstance.audio.Stop();
			singleInstance.currentlyPlayingMusicIndex = -1;
		}
	}
	
	public static bool isPlaying
	{
		get
		{
			if (singleInstance == null)
				return false;
			
			return singleInstance.currentlyPlayingMusicIndex >= 0;
		}
	}
	
	public static string PlayingMusicKey
	{
		get
		{
			// Returns an empty string when nothing is playing or the index is outside items.
			if ((singleInstance == null) || 
				(singleInstance.currentlyPlayingMusicIndex < 0) ||
				(singleInstance.currentlyPlayingMusicIndex >= singleInstance.items.Count))
			{
				return string.Empty;
			}
			return singleInstance.items[singleInstance.currentlyPlayingMusicIndex].key;
		}
	}
	#endregion // Accessors
	
	#region Utils
	private void Play(AudioClip clip)
	{
		audio.clip = clip;
		// Rewinds so a newly assigned clip starts from its beginning.
		audio.time = 0;
		audio.Play();
	}
	#endregion // Utils
}
