/*
 * Declares callbacks for the match lifecycle and a taunt-sound hook returning bool.
 */
using UnityEngine;

public interface IGameSynchronizerListener
{
    void OnStartMatch();

    void OnLeaveGame();

    void OnStartCountdown();

    bool OnTauntSound(AudioClip clip);
}
