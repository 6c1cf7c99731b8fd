/*
 * Each LateUpdate, sets this object's forward to the main camera's forward.
 */
using UnityEngine;

public class LandingBeamBillboard : MonoBehaviour
{
	private void LateUpdate()
	{
		base.transform.forward = Camera.main.transform.forward;
	}
}
