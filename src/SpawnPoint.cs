using UnityEngine;

/// <summary>
/// Marks a place where a skater who fell off the level may be put back; SpawnPointController
/// collects the markers below it.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
}
