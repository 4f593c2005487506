/*
 * Static facade over a lazily created single instance that mutes and unmutes registered audio
 * sources. Effect sources are kept in named groups and music sources in one list. Each kind has a
 * persistent option in PlayerPrefs (the MutedOptions properties) and a runtime state (FxMuted,
 * MusicMuted). New sources take the current mute state when added, and FilterMissingAudioSources
 * drops destroyed sources.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager {
	private Dictionary<string, List<AudioSource>> fxSources;
	private bool _fxMuted;
	private List<AudioSource> musicSources;
	private bool _musicMuted;

	public static bool pauseMode = false;
	
	private static SoundManager _singleInstance;
	/// <summary>
	/// Created on first access; the constructor seeds the runtime mute states from the stored
	/// options.
	/// </summary>
	private static SoundManager singleInstance {
		get {
			if(SoundManager._singleInstance == null) {
				SoundManager._singleInstance = new SoundManager();
			}
			return SoundManager._singleInstance;
		}
	}
	
	private SoundManager() {
		this.fxSources = new Dictionary<string, List<AudioSource>>();
		this.musicSources = new List<AudioSource>();
		this._fxMuted = SoundManager.FxMutedOptions;
		this._musicMuted = SoundManager.MusicMutedOptions;
	}

	public static bool FxMutedOptions {
		get {
			// The key stores whether sound is enabled, so the default 1 means not muted, and the
			// setter writes 0 to mute.
			return PlayerPrefs.GetInt("SoundFxEnabled", 1) == 0;
		}
		set {
			PlayerPrefs.SetInt("SoundFxEnabled", value?0:1);
			// In pause mode every effect stays muted and only the options group follows the new
			// setting.
			if(SoundManager.pauseMode) {
				SoundManager.FxMuted = true;
				SoundManager.SetFxGroupMute("options", value);
			} else {
				SoundManager.FxMuted = value;
			}
		}
	}

	public static bool FxMuted {
		get {
			return SoundManager.singleInstance._fxMuted;
		}
		set {
			// Unmuting is ignored while the stored option says muted, so a runtime unmute cannot
			// override the player's choice.
			if(value || !SoundManager.FxMutedOptions) {
				SoundManager.singleInstance._fxMuted = value;
				foreach(KeyValuePair<string, List<AudioSource>> pair in SoundManager.singleInstance.fxSources) {
					SoundManager.UpdateAudioSourcesStatus(pair.Value, value);
				}
			}
		}
	}

	public static void SetFxGroupMute(string group, bool muted, bool keepOptionStatus = true) {
		// With keepOptionStatus the group changes only when the request matches the stored option;
		// passing false forces it, as the sound lever does to unmute the options group.
		if(!keepOptionStatus || muted == SoundManager.FxMutedOptions) {
			if(SoundManager.singleInstance.fxSources.ContainsKey(group)) {
				SoundManager.UpdateAudioSourcesStatus(SoundManager.singleInstance.fxSources[group], muted);
			}
		}
	}
	
	public static void AddFxSource(AudioSource src, string group="default") {
		// Null sources and null or empty group names are ignored, and a source already in the
		// group is not added twice.
		if(src == null || group == string.Empty || group == null) {
			return;
		}
		if(SoundManager.singleInstance.fxSources.ContainsKey(group) && SoundManager.singleInstance.fxSources[group].Contains(src)) {
			return;
		}
		if(!SoundManager.singleInstance.fxSources.ContainsKey(group)) {
			SoundManager.singleInstance.fxSources[group] = new List<AudioSource>();
		}
		src.mute = SoundManager.FxMuted || SoundManager.FxMutedOptions;
		SoundManager.singleInstance.fxSources[group].Add(src);
	}

	public static void RemoveFxSource(AudioSource src, string group=null) {
		// Without a group the source is removed from every group.
		if(group == string.Empty || group == null) {
			foreach(KeyValuePair<string, List<AudioSource>> pair in SoundManager.singleInstance.fxSources) {
				pair.Value.Remove(src);
			}
		} else if(SoundManager.singleInstance.fxSources.ContainsKey(group)) {
			SoundManager.singleInstance.fxSources[group].Remove(src);
		}
	}

	public static bool MusicMutedOptions {
		get {
			return PlayerPrefs.GetInt("MusicEnabled", 1) == 0;
		}
		set {
			PlayerPrefs.SetInt("MusicEnabled", value?0:1);
			SoundManager.MusicMuted = value;
		}
	}

	public static bool MusicMuted {
		get {
			return SoundManager.singleInstance._musicMuted;
		}
		set {
			SoundManager.singleInstance._musicMuted = value;
			SoundManager.UpdateAudioSourcesStatus(SoundManager.singleInstance.musicSources, value);
		}
	}

	public static void AddMusicSource(AudioSource src) {
		if(src == null || SoundManager.singleInstance.musicSources.Contains(src)) {
			return;
		}
		src.mute = SoundManager.MusicMuted || SoundManager.MusicMutedOptions;
		SoundManager.singleInstance.musicSources.Add(src);
	}

	public static void RemoveMusicSource(AudioSource src) {
		SoundManager.singleInstance.musicSources.Remove(src);
	}

	public static void RestoreFromOptions() {
		SoundManager.FxMuted = SoundManager.FxMutedOptions;
		SoundManager.MusicMuted = SoundManager.MusicMutedOptions;
	}

	public static void FilterMissingAudioSources() {
		// The keys are copied first so the dictionary can be written to while looping over them.
		List<string> keys = new List<string>();
		foreach(string key in SoundManager.singleInstance.fxSources.Keys) {
			keys.Add(key);
		}
		foreach(string key in keys) {
			// FindAll keeps non-null sources; Unity's overloaded comparison also treats destroyed
			// sources as null.
			SoundManager.singleInstance.fxSources[key] = SoundManager.singleInstance.fxSources[key].FindAll(SoundManager.FilterIfNull);
		}
		SoundManager.singleInstance.musicSources = SoundManager.singleInstance.musicSources.FindAll(SoundManager.FilterIfNull);
	}

	private static bool FilterIfNull(AudioSource src) {
		return src != null;
	}
	
	private static void UpdateAudioSourcesStatus(List<AudioSource> list, bool muted) {
		foreach(AudioSource src in list) {
			if(src != null) {
				src.mute = muted;
			}
		}
	}
}
