/*
 * Spawns a splash effect when a collider enters the water trigger, placing it at the collider's
 * horizontal position and at the water's height. A cooldown separates splashes. The splash sound's
 * volume follows the entering rigidbody's speed, and a collider without a rigidbody is treated as
 * moving at the maximum-volume speed.
 */
using System;
using UnityEngine;

public class Water : MonoBehaviour
{
    #region State

    public WaterParticle	prefabWaterEffect;
    public AudioClip		waterAudioClip;
    public float			minDelayBetweenEffects = 1.5f;

    private float			timeUntilNextEffect = 0f;

    private float			kVelocityForMaxVolume = 5.0f;

    #endregion
    #region MonoBehavior

    public void Update()
    {
        // The timer keeps falling below zero, and any value at or below zero lets the next entry
        // through.
        timeUntilNextEffect -= Time.deltaTime;
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (timeUntilNextEffect > 0)
            return;
        
        timeUntilNextEffect = minDelayBetweenEffects;
        Vector3 position = collider.gameObject.transform.position;
        position.y = transform.position.y;

        // instantiate effect
        WaterParticle obj = (GameObject.Instantiate(prefabWaterEffect.gameObject, position, Quaternion.identity) as GameObject).GetComponent<WaterParticle>();
        
        // Play a burst with volume according to how forceful the entry was
        float velocity = kVelocityForMaxVolume;
        if (collider.attachedRigidbody != null)
        {
            velocity = collider.attachedRigidbody.velocity.magnitude;
        }

        // Entries at or below 0.05 speed spawn the effect without sound.
        float kMinVelocityForAudio = 0.05f;
        if (velocity > kMinVelocityForAudio)
        {
            // The speed is passed with its source range, 0.05 to 5, and the target volume range,
            // 0.25 to 1.
            float volume = GameEngineMath.ScaleValueWithSourceClamped(velocity, kMinVelocityForAudio, kVelocityForMaxVolume, 0.25f, 1f);
            obj.audioSplash.clip = waterAudioClip;
            obj.audioSplash.volume = volume;
            // A random pitch keeps repeated splashes from sounding identical.
            obj.audioSplash.pitch = UnityEngine.Random.Range(0.85f, 1.05f);
            obj.audioSplash.Play();
        }
    }
    #endregion
}
