/*
 * A pickup that the local player and an opponent collect separately. Collected marks who took it,
 * refreshes its visibility and returns its multiplier value.
 */
using UnityEngine;

public class Multiplier : MonoBehaviour
{
	public int multiplier;
	public bool collectedSelf = false;
	public bool collectedOpponent = false;
	public bool showSelf;
	public int index = 0;

    void Start()
	{
		collectedSelf = false;
		collectedOpponent = false;
		showSelf = true;
		UpdateState();
	}

    public void UpdateState ()
	{
		if (showSelf)
		{
			gameObject.SetActive(!collectedSelf);
		}
		else
		{
            gameObject.SetActive(!collectedOpponent);
		}

		// The collider stays enabled only while the local view shows an uncollected pickup.
		GetComponent<SphereCollider> ().enabled = (showSelf && !collectedSelf);
	}

	public int Collected(bool self)
	{	
		if (self)
			collectedSelf = true;
		else
			collectedOpponent = true;
			
		UpdateState();		
		
		return multiplier;
	}


}
