/*
 * Generates spawn markers along the edges of this object's mesh bounds. CreateSpawnPoints deletes
 * earlier markers and walks all four edges, and CreateSpawnPoint raycasts down at each spot,
 * keeping it only when no nearby surface stands higher. Awake hides the renderer at runtime.
 */
using System;
using UnityEngine;

public class EditorSpawnPoints : MonoBehaviour
{
	private void Awake()
	{
		GetComponent<MeshRenderer>().enabled = false;
	}

	public void CreateSpawnPoints()
	{
		Transform[] allTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform generatedTransform in allTransforms)
		{
			// Remove previously generated markers
			if (generatedTransform.name.EndsWith("(Generated)"))
			{
				GameObject.DestroyImmediate(generatedTransform.gameObject);
			}
		}

		Vector3 boundsPlaneMin = transform.GetComponent<MeshRenderer>().bounds.min;
		Vector3 boundsPlaneMax = transform.GetComponent<MeshRenderer>().bounds.max;

		// The step is a twentieth of the edge length but at least 1.5, so a 10-wide plane steps
		// 1.5 and a 60-wide one steps 3.
		for (float posX = boundsPlaneMin.x; posX <= boundsPlaneMax.x; posX += Mathf.Max((boundsPlaneMax.x - boundsPlaneMin.x) / 20.0f, 1.5f))
		{
			CreateSpawnPoint(posX, boundsPlaneMin.z);
			CreateSpawnPoint(posX, boundsPlaneMax.z);
		}
		for (float posZ = boundsPlaneMin.z; posZ <= boundsPlaneMax.z; posZ += Mathf.Max((boundsPlaneMax.z - boundsPlaneMin.z) / 20.0f, 1.5f))
		{
			CreateSpawnPoint(boundsPlaneMin.x, posZ);
			CreateSpawnPoint(boundsPlaneMax.x, posZ);
		}
	}

	private void CreateSpawnPoint(float x, float z)
	{
		int emptySpacesCount = 0;

		RaycastHit hit;
		// The ray starts at y 99 and ignores layer 8 and triggers. A miss, a collider with no
		// physics material, or a material named Rail or Ramp gives no point.
		if (!Physics.Raycast(new Vector3(x, 99.0f, z), Vector3.down, out hit, 999.0f, ~(1 << 8), QueryTriggerInteraction.Ignore) ||
				hit.collider.sharedMaterial == null || hit.collider.sharedMaterial.name.StartsWith("Rail") || hit.collider.sharedMaterial.name.StartsWith("Ramp"))
		{
			return;
		}
		float posY = hit.point.y + 0.1f;

		// Scans a 4 by 4 area in 0.05 steps. Any hit more than 0.2 above the first hit point
		// blocks the spot.
		for (float scanX = x - 2.0f; scanX < x + 2.0f; scanX += 0.05f)
		{
			for (float scanZ = z - 2.0f; scanZ < z + 2.0f; scanZ += 0.05f)
			{
				if (Physics.Raycast(new Vector3(scanX, 99.0f, scanZ), Vector3.down, out hit, 999.0f, ~(1 << 8), QueryTriggerInteraction.Ignore))
				{
					if (hit.point.y > posY + 0.1f)
					{
						emptySpacesCount++;
					}
				}
			}
		}
		if (emptySpacesCount == 0)
		{
			GameObject spawnPointObject = new GameObject("SpawnPoint (Generated)");
			spawnPointObject.transform.SetParent(transform);
			spawnPointObject.transform.localPosition = Vector3.zero;
			spawnPointObject.transform.localRotation = Quaternion.identity;
			spawnPointObject.transform.position = new Vector3(x, posY, z);
			spawnPointObject.AddComponent<SpawnPoint>();
		}
	}
}
