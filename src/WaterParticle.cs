/*
 * Each splash instance picks a big-particle start size between 4 and 7 and destroys itself after
 * 2.5 seconds.
 */
using System;
using UnityEngine;

public class WaterParticle : MonoBehaviour
{
    #region State
    public AudioSource		audioSplash;
    public ParticleSystem	particleSplashBig;
    #endregion
    #region MonoBehavior
    
    public void Awake()
    {
        particleSplashBig.startSize = UnityEngine.Random.Range(4f, 7f);
        Destroy(gameObject, 2.5f);
    }
    #endregion
}
