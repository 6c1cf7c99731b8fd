/*
 * Selects which transform parts are serialized, from one part up to all.
 */
using UnityEngine;

public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All,
}
