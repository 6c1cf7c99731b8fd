using UnityEngine;

/// <summary>
/// Marks one end of a rail; RailController takes the first and last of its child markers.
/// </summary>
public class RailPoint : MonoBehaviour
{
}
