using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Coins flying between a player card and the pot (this object) while a fee is paid or a pot is
/// won. Spawn(from) sends coins from a card to the pot, Spawn(null, to) from the pot to a card,
/// until Stop; the coins in flight then land. Reset removes all coins at once.
/// </summary>
public class CoinMover : MonoBehaviour
{
	public RectTransform prefabCoin;
	public float spawnInterval = 0.05f;
	public float flightTime = 0.5f;

	private Transform source;
	private Transform target;
	private bool spawning = false;
	private float timeSinceSpawn = 0f;
	private List<Transform> coins = new List<Transform>();
	private List<float> coinTimes = new List<float>();

	public void Spawn(Transform from, Transform to = null)
	{
		source = from != null ? from : transform;
		target = to != null ? to : transform;
		spawning = true;
		timeSinceSpawn = spawnInterval;
	}

	public void Stop()
	{
		spawning = false;
	}

	public void Reset()
	{
		spawning = false;

		foreach (Transform coin in coins)
		{
			if (coin != null) { Destroy(coin.gameObject); }
		}
		coins.Clear();
		coinTimes.Clear();
	}

	public void Update()
	{
		if (spawning && prefabCoin != null)
		{
			timeSinceSpawn += Time.deltaTime;
			if (timeSinceSpawn >= spawnInterval)
			{
				timeSinceSpawn = 0f;

				Transform coin = Instantiate(prefabCoin.gameObject, transform, false).transform;
				coin.position = source.position;
				coins.Add(coin);
				coinTimes.Add(0f);
			}
		}

		for (int i = coins.Count - 1; i >= 0; i--)
		{
			coinTimes[i] += Time.deltaTime / flightTime;

			if (coins[i] == null || coinTimes[i] >= 1f || source == null || target == null)
			{
				if (coins[i] != null) { Destroy(coins[i].gameObject); }
				coins.RemoveAt(i);
				coinTimes.RemoveAt(i);
			}
			else
			{
				coins[i].position = Vector3.Lerp(source.position, target.position, coinTimes[i]);
			}
		}
	}
}
