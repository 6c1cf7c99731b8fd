/*
 * Spawns copies of a prefab as UI children and animates each one as a particle until it falls or
 * shrinks away. Each particle draws a random speed, spin and gravity from the given ranges when it
 * is made. The effect's Update calls Tick on every listed particle and then drops one that reports
 * it needs destruction.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameEngineUIParticle
{
	public GameEngineUIParticle(GameObject go, float minSpeedX, float maxSpeedX, float minSpeedY, float maxSpeedY, float minRotationX, float maxRotationX, float minRotationY, float maxRotationY, float minRotationZ,
	                            float maxRotationZ, float minGravity, float maxGravity, float scaleChangeX, float scaleChangeY)
	{
		gameObject = go;
		speed = new Vector3(UnityEngine.Random.Range(minSpeedX, maxSpeedX), UnityEngine.Random.Range(minSpeedY, maxSpeedY), 0f);
		rotation = new Vector3(UnityEngine.Random.Range(minRotationX, maxRotationX), UnityEngine.Random.Range(minRotationY, maxRotationY), UnityEngine.Random.Range(minRotationZ, maxRotationZ));
		gravity = UnityEngine.Random.Range(minGravity, maxGravity);
		scaleChange = new Vector2(scaleChangeX, scaleChangeY);
	}

	public bool NeedsDestruction()
	{
		// Unity's overloaded null check also becomes true once the object has been destroyed
		// elsewhere.
		return gameObject == null;
	}

	public void Tick()
	{
		if (gameObject != null)
		{
			var transform = gameObject.transform;
			// The check runs before moving, so a particle below the limit is destroyed without
			// another step.
			if (transform.position.y < destroyPositionY)
			{
				UnityEngine.Object.Destroy(gameObject);
				gameObject = null;
				return;
			}

			// Factors of 60 times deltaTime scale per-frame amounts to 60 fps. For example, at 30
			// fps a gravity of -100 adds -200 to speed.y each frame.
			speed.y += gravity * 60f * Time.deltaTime;
			var position = transform.position;
			position = transform.position = position + (speed * 60f * Time.deltaTime);
			transform.Rotate(rotation);
			var scale = transform.localScale;
			scale.x += scaleChange.x * 60f * Time.deltaTime;
			scale.y += scaleChange.y * 60f * Time.deltaTime;
			// Without the flag, scale keeps changing even past zero.
			if (destroyOnZeroScale && (scale.x <= 0f || scale.y <= 0f))
			{
				UnityEngine.Object.Destroy(gameObject);
				gameObject = null;
			}
			else
			{
				transform.localScale = scale;
			}
		}
	}

	public bool destroyOnZeroScale = false;
	
	/// <summary>
	/// Compared against world position.y.
	/// </summary>
	public float destroyPositionY = -1f;
	
	private GameObject gameObject;

	private Vector3 speed;

	private Vector3 rotation;

	private float gravity;

	private float scaleMod;

	private Vector2 scaleChange;
}

public class GameEngineUIParticleEffect : MonoBehaviour
{
	private void Awake()
	{
		activeParticles = new ArrayList();
	}

	private void createExplodeAndFallDownEffect(int cntParticles, GameObject parent)
	{
		// Speeds fall within ±1.5, spin only on Z within ±10 per frame, and gravity falls between
		// -120 and -80. Width shrinks by 2 and height grows by 1, in each case per 60 fps frame.
		createCustomEffect(cntParticles, parent, -1.5f, 1.5f, -1.5f, 1.5f, 0f, 0f, 0f, 0f, -10f, 10f, -120f, -80f, -2f, 1f);
	}

	private void createCustomEffect(int cntParticles, GameObject parent, float minSpeedX, float maxSpeedX, float minSpeedY, float maxSpeedY, float minRotationX, float maxRotationX, float minRotationY, float maxRotationY, 
	                                float minRotationZ, float maxRotationZ, float minGravity, float maxGravity, float scaleChangeX, float scaleChangeY)
	{
		if (prefabParticle != null)
		{
			for (int i = 0; i < cntParticles; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(prefabParticle);
				if (gameObject != null)
				{
					// Passing false keeps the prefab's local placement relative to the new parent.
					gameObject.transform.SetParent(parent.transform, false);
					var particle = new GameEngineUIParticle(gameObject, minSpeedX, maxSpeedX, minSpeedY, maxSpeedY, minRotationX, maxRotationX, minRotationY, maxRotationY, minRotationZ, maxRotationZ, minGravity, maxGravity, scaleChangeX, scaleChangeY);
					activeParticles.Add(particle);
				}
			}
		}
	}

	private void Update()
	{
		GameEngineUIParticle particleToRemove = null;
		// Removal waits until after the loop, because changing an ArrayList during foreach throws.
		foreach (GameEngineUIParticle particle in activeParticles)
		{
			particle.Tick();
			if (particle.NeedsDestruction())
			{
				particleToRemove = particle;
			}
		}

		if (particleToRemove != null)
		{
			// Only the last flagged particle found is removed here. Others stay flagged and are
			// found again on later frames.
			activeParticles.Remove(particleToRemove);
		}
	}

	private ArrayList activeParticles;	

	public GameObject prefabParticle;
}
