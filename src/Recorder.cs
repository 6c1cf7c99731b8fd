using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Replay recorder on the scene object "Recorder". While the game records, every frame of the
/// registered transforms and every recordable sound is kept in a ring of maxFrames frames.
/// SaveObjects before and RestoreObjects after a playback keep the live scene as it was.
/// </summary>
public class Recorder : MonoBehaviour
{
	struct RecordAudio
	{
		public int frame;
		public AudioClip clip;
		public float volume;
	}

	public Game game;
	public int maxFrames = 60 * 20;

	private List<RecordObject> recordObjects = new List<RecordObject>();
	private List<RecordAudio> recordAudios = new List<RecordAudio>();
	private int recordedFrames = 0;		// frames recorded so far, the current one not counted

	public void AddObject(Transform target, RecordObject.RecordFlags flags)
	{
		if (target == null)
		{
			return;
		}

		foreach (RecordObject recordObject in recordObjects)
		{
			if (recordObject.target == target)
			{
				return;
			}
		}

		recordObjects.Add(new RecordObject(target, flags, maxFrames));
	}

	/// <summary>
	/// Sounds are kept only while the game records.
	/// </summary>
	public void RecordAudioClip(AudioClip clip, float volume)
	{
		if (clip == null || game == null || !game.isRecordingSupported || Game.playbackModeActive)
		{
			return;
		}

		RecordAudio recordAudio = new RecordAudio();
		recordAudio.frame = recordedFrames;
		recordAudio.clip = clip;
		recordAudio.volume = volume;
		recordAudios.Add(recordAudio);
	}

	public void Record(float time, float deltaTime)
	{
		int frame = recordedFrames % maxFrames;

		foreach (RecordObject recordObject in recordObjects)
		{
			recordObject.Record(frame);
		}
	}

	public void RecordNextFrame()
	{
		recordedFrames++;

		// Sounds older than the oldest kept frame are dropped.
		int oldest = recordedFrames - maxFrames;
		recordAudios.RemoveAll(a => a.frame < oldest);
	}

	public void SaveObjects()
	{
		foreach (RecordObject recordObject in recordObjects)
		{
			recordObject.Save();
		}
	}

	public void RestoreObjects()
	{
		foreach (RecordObject recordObject in recordObjects)
		{
			recordObject.Restore();
		}
	}
}
