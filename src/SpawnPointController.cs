using UnityEngine;

/// <summary>
/// Holds the level's spawn points as children and finds the one to put a fallen skater back on.
/// </summary>
public class SpawnPointController : MonoBehaviour
{
	/// <summary>
	/// The spawn point nearest to pos on the ground plane (height is ignored, as the skater has
	/// fallen below the level). Returns Vector3.zero when there is none.
	/// </summary>
	public Vector3 GetClosestSpawnPoint(Vector3 pos)
	{
		Vector3 closest = Vector3.zero;
		float closestDistance = float.MaxValue;

		SpawnPoint[] spawnPoints = GetComponentsInChildren<SpawnPoint>();
		foreach (SpawnPoint spawnPoint in spawnPoints)
		{
			Vector3 spawnPos = spawnPoint.transform.position;
			float dx = spawnPos.x - pos.x;
			float dz = spawnPos.z - pos.z;
			float distance = dx * dx + dz * dz;
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closest = spawnPos;
			}
		}

		return closest;
	}
}
