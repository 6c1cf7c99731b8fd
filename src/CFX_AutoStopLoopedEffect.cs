/*
 * Stops a looping particle effect effectDuration seconds after each enable and disables any
 * CFX_Demo_Translate on it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;
	
	private float d;
	
	void OnEnable()
	{
		// Resetting on enable restarts the countdown for pooled objects.
		d = effectDuration;
	}
	
	void Update()
	{
		// The d > 0 guard makes the stop happen once per enable.
		if (d > 0)
		{
			d -= Time.deltaTime;
			if (d <= 0)
			{
				// Stop emitting
				GetComponent<ParticleSystem>().Stop(true);
				
				// Stop Demo_Translate if it is present
				CFX_Demo_Translate dt = gameObject.GetComponent<CFX_Demo_Translate>();
				if (dt != null)
                    dt.enabled = false;
			}
		}
	}
}
