using UnityEngine;

/// <summary>
/// Enumeration of bordertype for the Mask - Image Effect
/// </summary>

public enum BorderType
{
    /// <summary>
    /// Listed in clockwise order starting from the right edge of the mask.
    /// </summary>
    Right, Bottom, Left, Top,
}

/// <summary>
/// Simple structure definition for the button position to be capable to create custom mask layouts
/// </summary>
public struct ButtonDefinition
{
    public Vector2 position;
    public Vector2 anchorMin;
    public Vector2 anchorMax;
    public Vector2 pivot;
    public Color colorText;
    public Color colorBackground;
}
