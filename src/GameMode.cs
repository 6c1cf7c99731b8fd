/*
 * Serializable game modes, numbered by order, so reordering changes stored values.
 */
using System;
using UnityEngine;

[Serializable]
public enum GameMode
{
    Training,
    Tutorial,
    HighScore,
    Domination,
    CaptureTheRamp,
    Tournament
}
