using UnityEngine;

/// <summary>
/// Plays a sound from an animation event (or when a caller skips the animation).
/// </summary>
public class GameEnginePlayAudioAnimationEvent : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;

	public void PlayAudioAnimationEvent()
	{
		if (audioClip != null)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClip, true, volume);
		}
	}
}
