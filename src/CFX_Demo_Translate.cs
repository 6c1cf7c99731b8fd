using UnityEngine;

/// <summary>
/// Cartoon FX demo script. Looped effects only look it up to switch it off when they stop.
/// </summary>
public class CFX_Demo_Translate : MonoBehaviour
{
}
