// Part of the plain stand-in of the Unity engine (UnityEngine) that runs the game's scripts under Mono:
// audio (AudioSource, AudioClip, AudioListener). The play state and the play time are kept, the time
// advancing with the host's real time (Time.realtimeSinceStartup) at the source's pitch; no sound.
using System;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		private float clipLength;

		private AudioClip() {
		}

		internal AudioClip(string name, float length) {
			this.name = name;
			clipLength = length;
		}

		public float length {
			get { return clipLength; }
		}
	}

	public sealed class AudioSource : Behaviour {
		[NonSerialized]
		private bool playing, paused;
		[NonSerialized]
		private float position, mark;
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float pitch { get; set; } = 1f;

		// Moves the play time on; at the clip's end it stops, back at 0.
		private void Advance() {
			float now = Time.realtimeSinceStartup;
			if (playing && !paused) {
				position += (now - mark) * pitch;
			}
			mark = now;
			float length = clip != null ? clip.length : 0f;
			if (playing && position >= length) {
				playing = paused = false;
				position = 0f;
			}
		}

		public float time {
			get {
				Advance();
				return position;
			}
			set {
				Advance();
				position = Math.Max(0f, value);
			}
		}

		public bool isPlaying {
			get {
				Advance();
				return playing && !paused;
			}
		}

		// Starts from the current time (0 unless set), resumes when paused, restarts when playing.
		public void Play() {
			Advance();
			if (playing && !paused) {
				position = 0f;
			}
			playing = clip != null;
			paused = false;
		}

		public void Stop() {
			playing = paused = false;
			position = 0f;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) {
		}
	}

	public sealed class AudioListener : Behaviour {
	}
}
