using UnityEngine;

/// <summary>
/// Shows a field in the inspector without letting it be edited; it has no effect at runtime.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
