using System;

/// <summary>
/// A GameEngineSingleton with this attribute belongs to its scene: it is not kept with
/// DontDestroyOnLoad, so loading another scene destroys it and the next access creates it again.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class SceneLoadShouldDestroyInstance : Attribute
{
}
