/*
 * Keeps mute settings persisted in the storage plist, plays background music and one-shot sounds,
 * and fades the music volume over time. muteAllAudio silences the global AudioListener volume,
 * while muteMusic only stops PlayBackgroundMusic from starting. SetBackGroundMusicVolume either
 * applies a volume at once or starts a fade that Update advances each frame until it reaches the
 * target.
 */
using System.Collections;
using UnityEngine;

[PrefabAttribute] 
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio> 
{
    private bool _muteAllAudio;
    public bool muteAllAudio
    {
        get
        {
            return _muteAllAudio;
        }

        set
        {
            _muteAllAudio = value;
            // Sets the global listener volume to either 0 or 1.
            AudioListener.volume = _muteAllAudio == false ? 1.0f : 0.0f;
            // Every assignment writes to storage, so the restore in Awake also writes the same
            // value back.
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("MuteAllAudio", _muteAllAudio);
        }
    }

    private bool _muteMusic;
    public bool muteMusic
    {
        get { return _muteMusic; }
        set
        {
            _muteMusic = value;
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("MuteMusic", _muteMusic);
        }
    }

    public bool canPlayBackgroundMusic
    {
        // Checked only when music starts. Setting a mute flag does not stop music that is already
        // playing.
        get { return !_muteMusic && !_muteAllAudio; }
    }

    public AudioClip clickSound;

    public AudioSource audioSourceBackground;
    public AudioSource audioSourceUI;
    public AudioListener audioListener;

    void Awake()
    {
        muteAllAudio = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("MuteAllAudio", false);
        muteMusic = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("MuteMusic", false);
    }

    public void PlayBackgroundMusic()
    {
        if (canPlayBackgroundMusic)
        {
            audioSourceBackground.Play();
        }
    }

    public void StopBackgroundMusic()
    {
        audioSourceBackground.Stop();
    }

    public bool IsBackgroundMusicPlaying()
    {
        return audioSourceBackground.isPlaying;
    }

    private bool audioFade;
    private float audioFadeTarget, audioFadeTime;
    private bool audioFadeUp;
    private float audioFadeDiff;

    public void Update()
    {
        if (audioFade)
        {
            // Steps the volume linearly using scaled time, so a time scale of 0 pauses the fade.
            // For example, fading from 1 to 0.2 over 2 s gives a diff of -0.8, so each 0.016 s
            // frame lowers the volume by 0.0064.
            float volume = audioSourceBackground.volume + audioFadeDiff * Time.deltaTime / audioFadeTime;
            // Clamps any overshoot to the target and ends the fade.
            if (audioFadeUp && volume > audioFadeTarget)
            {
                volume = audioFadeTarget;
                audioFade = false;
            }
            else if (!audioFadeUp && volume < audioFadeTarget)
            {
                volume = audioFadeTarget;
                audioFade = false;
            }
            audioSourceBackground.volume = volume;
        }
    }

    public void SetBackGroundMusicVolume(float volume, float fadeTime = 0.0f)
    {
        // A zero fade time applies the volume at once and cancels any fade in progress.
        if (fadeTime == 0.0f)
        {
            audioFade = false;
            audioSourceBackground.volume = volume;
        }
        else
        {
            audioFade = true;
            audioFadeTarget = volume;
            audioFadeTime = fadeTime;
            audioFadeDiff = volume - audioSourceBackground.volume;
            if (audioFadeDiff > 0.0f)
            {
                audioFadeUp = true;
            }
            else
            {
                audioFadeUp = false;
            }
        }
    }

    public float GetBackGroundMusicVolume()
    {
        return audioSourceBackground.volume;
    }

    public void PlayOneShot(AudioClip clip, bool useUIAudioSource = false, float volume = 1.0f)
    {
        if (clip != null)
        {
            float timeScale = Time.timeScale;
            // The time scale is forced to 1 only around the play call and then restored, so the
            // caller's time scale is left unchanged.
            Time.timeScale = 1.0f;
            // Prefers the UI source. Otherwise the clip plays through a temporary source at the
            // listener's position, or at the world origin if no listener is set.
            if (useUIAudioSource && audioSourceUI != null)
            {
                audioSourceUI.PlayOneShot(clip, volume);
            }
            else if (audioListener != null && audioListener.transform != null)
            {
                AudioSource.PlayClipAtPoint(clip, audioListener.transform.position, volume);
            }
            else
            {
                AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
            }
            Time.timeScale = timeScale;
        }
    }

    public void Click(bool isExiting = false)
    {
        // An exiting click plays immediately through a temporary source. Any other click waits one
        // frame and uses the UI source.
        if (isExiting)
        {
            PlayOneShot(clickSound, false);
        }
        else
        {
            StartCoroutine(ClickCoroutine());
        }
    }

    IEnumerator ClickCoroutine()
    {
        yield return null;
        PlayOneShot(clickSound, true);
    }
}
