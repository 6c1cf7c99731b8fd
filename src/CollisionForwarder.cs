using UnityEngine;

/// <summary>
/// Added to each ragdoll body part: passes the part's collisions on to the skater's
/// OnChildCollision, which plays the impact sounds.
/// </summary>
public class CollisionForwarder : MonoBehaviour
{
	private Stick stick = null;

	void OnCollisionEnter(Collision collision)
	{
		if (stick == null)
		{
			stick = GetComponentInParent<Stick>();
		}

		if (stick != null)
		{
			stick.SendMessage("OnChildCollision", collision);
		}
	}
}
