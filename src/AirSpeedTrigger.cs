/*
 * Component that only holds a target velocity vector for other code.
 */
using UnityEngine;

public class AirSpeedTrigger : MonoBehaviour
{
    public Vector3 targetVelocity;

    public AirSpeedTrigger()
    {
    }
}
