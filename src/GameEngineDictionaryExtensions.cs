/*
 * Typed lookup on string-keyed object dictionaries. An exact type match is cast directly, and
 * otherwise Convert.ChangeType is tried. A null dictionary, missing key, null value or failed
 * conversion gives default(T) and false.
 */
using System.Collections.Generic;
using UnityEngine;


public static class GameEngineDictionaryExtensions
{
	public static bool TryGetValue<T>(this Dictionary<string, object> dict, string key, out T value)
	{
		if (dict != null && dict.ContainsKey(key) && dict[key] != null)
		{
			if (dict[key].GetType() == typeof(T))
			{
				value = (T)dict[key];
				return true;
			}
            try
            {
                value = (T)System.Convert.ChangeType(dict[key], typeof(T));
                return true;
            }
            catch
            {
				
            }

		}
		value = default(T);
		return false;
	}
}
