/*
 * Rotates its object ten degrees about its own up axis every frame.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
	float rot3dnow = 0.0f;
	void Start()
	{
	}

	void Update()
	{
		transform.rotation = Quaternion.AngleAxis(10f, transform.up) * transform.rotation;
		
	}
}
