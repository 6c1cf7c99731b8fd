using System;

/// <summary>
/// A named value of the build configuration that the cloud script files are built with.
/// </summary>
[Serializable]
public class CloudScriptVariables
{
}
