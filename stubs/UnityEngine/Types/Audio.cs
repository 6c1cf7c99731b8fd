// Stand-in for the Unity engine: audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixer); state only, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		AudioClip() { }
		public float length { get; private set; }
	}

	// isPlaying: from Play until Stop, or for a clip that does not loop, until its length has passed (game time).
	public sealed class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;
		public AudioClip clip { get; set; }
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		float vol = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float spatialBlend { get; set; }
		public bool isPlaying
		{
			get
			{
				if (!playing) return false;
				if (!loop && (clip == null || Time.time - startedAt >= clip.length)) playing = false;
				return playing;
			}
		}
		public void Play() { if (clip == null) return; playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		/// <summary>
		/// Unity creates a temporary object with an AudioSource to play the clip; this stub creates
		/// nothing.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		static float vol = 1f;
		public static float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		protected AudioMixer() { }
		public AudioMixerSnapshot FindSnapshot(string name)
		{
			// Any name yields a snapshot here, made on first request, whereas Unity gives null for
			// a name the mixer lacks.
			if (!snapshots.TryGetValue(name, out var s)) snapshots[name] = s = new AudioMixerSnapshot { name = name, audioMixer = this };
			return s;
		}
		/// <summary>
		/// This always returns true, whereas Unity returns false for a parameter that is not
		/// exposed.
		/// </summary>
		public bool SetFloat(string name, float value) { floats[name] = value; return true; }
	}

	public class AudioMixerSnapshot : Object
	{
		internal AudioMixerSnapshot() { }
		public AudioMixer audioMixer { get; internal set; }
		public void TransitionTo(float timeToReach) { }
	}
}
