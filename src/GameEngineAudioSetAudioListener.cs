/*
 * Hands this object's AudioListener to the audio singleton, which positions one-shot sounds at it.
 */
using UnityEngine;

public class GameEngineAudioSetAudioListener : MonoBehaviour
{
	public void Awake()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.audioListener = GetComponent<AudioListener>();
    }
}
