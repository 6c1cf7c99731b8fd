/*
 * Declares one callback that switches a character's given rigidbody to ragdoll.
 */
using UnityEngine;

public interface IGameEngineAnimatedCharacter
{
    void EnableRagdollForBody(Rigidbody body, GameEngineAnimatedCharacter character);
}
