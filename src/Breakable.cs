/*
 * Breaks an object when anything enters its trigger: it plays a sound, hides itself, and spawns a
 * fractured copy whose pieces fly apart.
 */
using System;
using UnityEngine;

public class Breakable : MonoBehaviour
{
    /// <summary>
    /// Static, so the one-second sound cooldown is shared by every Breakable.
    /// </summary>
    private static DateTime lastPlayedTime = DateTime.MinValue;
    public Transform prefabFractured;

    Collider collider;

	public Breakable()
	{
	}

    public void Start()
    {
        collider = GetComponent<Collider>();
    }

    public void OnTriggerEnter(Collider collider)
    {    
        // The entering collider is not checked; any trigger contact breaks the object.
        Break();
    }

    public void Break()
    {        
        if (DateTime.Now.Subtract(lastPlayedTime).TotalSeconds > 1)
        {
            this.GetComponent<AudioSource>().Play();       
            lastPlayedTime = DateTime.Now;
        }

        // Relies on Start having cached the collider.
        collider.enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
        // Destruction is delayed two seconds so the sound can finish.
        Destroy(gameObject, 2f);

        GameObject cube = Instantiate(prefabFractured.gameObject, transform.position, transform.rotation) as GameObject;
        cube.transform.localScale = transform.localScale;
        foreach (Rigidbody childBody in cube.GetComponentsInChildren<Rigidbody>())
        {
            // Pieces get random positive velocities of 0 to 2 per axis and spins of 0 to 10.
            childBody.velocity = new Vector3(UnityEngine.Random.Range(0f, 2f), UnityEngine.Random.Range(0f, 2f), UnityEngine.Random.Range(0f, 2f));
            childBody.angularVelocity = new Vector3(UnityEngine.Random.Range(0f, 10f), UnityEngine.Random.Range(0f, 10f), UnityEngine.Random.Range(0f, 10f));
        }
    }
}
