using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The flag pictures, each sprite named after its ISO country code ("DE", "US", ...).
/// </summary>
public class CountryFlags : ScriptableObject
{
	public List<Sprite> flags;

	// null for an empty or unknown code.
	public Sprite GetFlagForCountryCode(string countryCode)
	{
		if (string.IsNullOrEmpty(countryCode) || flags == null)
		{
			return null;
		}

		foreach (Sprite flag in flags)
		{
			if (flag != null && string.Equals(flag.name, countryCode, System.StringComparison.OrdinalIgnoreCase))
			{
				return flag;
			}
		}
		return null;
	}
}
