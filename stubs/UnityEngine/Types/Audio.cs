// Stand-in for the Unity engine: audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixer); state only, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		AudioClip() { }
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
	}

	// isPlaying: from Play until Stop, or for a clip that does not loop, until its length has passed (game time).
	public sealed class AudioSource : Behaviour
	{
		bool playing, paused;
		float startedAt, pausedAt;
		public AudioClip clip { get; set; }
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		float vol = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float spatialBlend { get; set; }
		float Elapsed => (paused ? pausedAt : Time.time) - startedAt;
		public bool isPlaying
		{
			get
			{
				if (!playing || paused) return false;
				if (!loop && (clip == null || Elapsed >= clip.length)) playing = false;
				return playing;
			}
		}
		public float time
		{
			get { if (!playing || clip == null || clip.length <= 0f) return 0f; return loop ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length); }
			set { startedAt = (paused ? pausedAt : Time.time) - value; }
		}
		public void Play() { if (clip == null) return; playing = true; paused = false; startedAt = Time.time; }
		public void PlayDelayed(float delay) { if (clip == null) return; playing = true; paused = false; startedAt = Time.time + delay; }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		static float vol = 1f;
		public static float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		public static bool pause { get; set; }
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
			if (!snapshots.TryGetValue(name, out var s)) snapshots[name] = s = new AudioMixerSnapshot { name = name, audioMixer = this };
			return s;
		}
		public bool SetFloat(string name, float value) { floats[name] = value; return true; }
		public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
		public bool ClearFloat(string name) => floats.Remove(name);
	}

	public class AudioMixerSnapshot : Object
	{
		internal AudioMixerSnapshot() { }
		public AudioMixer audioMixer { get; internal set; }
		public void TransitionTo(float timeToReach) { }
	}
}
