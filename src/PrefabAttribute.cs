using System;

/// <summary>
/// Marks a GameEngineSingleton that is created from a Resources prefab. An empty Name loads the
/// prefab named after the type; subclasses inherit the attribute, so [Prefab("PlayerAccount")] on a
/// generic base also applies to its game class.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class PrefabAttribute : Attribute
{
	private string _name;

	public string Name
	{
		get { return _name; }
	}

	public PrefabAttribute()
	{
		_name = string.Empty;
	}

	public PrefabAttribute(string name)
	{
		_name = (name == null) ? string.Empty : name;
	}
}
