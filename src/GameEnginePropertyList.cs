/*
 * Holds a property-list dictionary in memory and reads or writes it in the XML plist format,
 * encrypted through GameEngineCrypt when stored in a file. LoadFromString walks the XML into
 * values with ReadDictionary and ReadValue: nested dictionaries become nested
 * GameEnginePropertyList objects and arrays become ArrayList. SaveToString walks them back out
 * through WriteValue. Getters resolve a key or slash path through GetValueForPath, then convert,
 * and answer the default for missing or unconvertible values. Setters write top-level keys only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// A property list (XML plist): a dictionary whose values are strings, integers, reals, booleans,
/// dates, dictionaries (GameEnginePropertyList) and arrays (ArrayList). Values are read by key or by
/// a path of keys ("Newsfeed/Pacing"); a missing key or path answers the default. Files are stored
/// encrypted with a key through GameEngineCrypt.
/// </summary>
public class GameEnginePropertyList
{
	/// <summary>
	/// As read from XML, keys map to string, int, long, double, bool, DateTime, byte[], ArrayList
	/// or a nested GameEnginePropertyList; setters may add other types.
	/// </summary>
	private Dictionary<string, object> values = new Dictionary<string, object>();

	public GameEnginePropertyList()
	{
	}

	#region Load and save

	/// <summary>
	/// Reads the file, or starts empty when there is none or it cannot be read.
	/// </summary>
	public void LoadFromFile(string path, string key)
	{
		// Cleared first, so a missing file or a failed decrypt leaves the list empty rather than
		// holding the old contents.
		values = new Dictionary<string, object>();
		if (!File.Exists(path))
		{
			return;
		}

		string text = GameEngineSingleton<GameEngineCrypt>.Instance.decrypt(File.ReadAllBytes(path), key);
		if (text == null)
		{
			Debug.Log("GameEnginePropertyList: cannot decrypt " + path);
			return;
		}
		LoadFromString(text);
	}

	public void SaveToFile(string path, string key)
	{
		byte[] data = GameEngineSingleton<GameEngineCrypt>.Instance.encrypt(SaveToString(), key);
		// When encryption fails nothing is written, and any existing file stays as it was.
		if (data == null)
		{
			Debug.Log("GameEnginePropertyList: cannot encrypt " + path);
			return;
		}
		GameEngineStorage.WriteToFileAtomically(path, data);
	}

	public void LoadFromString(string text)
	{
		values = new Dictionary<string, object>();
		try
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTD processing is ignored and there is no resolver, so the DOCTYPE that SaveToString
			// writes is neither fetched nor applied.
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			XmlDocument document = new XmlDocument();
			using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
			{
				document.Load(reader);
			}

			// <plist version="1.0"><dict>...</dict></plist>
			XmlElement root = document.DocumentElement;
			// The plist wrapper is unwrapped to its first child element; if that root is not a
			// dict, nothing is loaded.
			if (root != null && root.Name == "plist")
			{
				root = FirstChildElement(root);
			}
			if (root != null && root.Name == "dict")
			{
				ReadDictionary(root, this);
			}
		}
		catch (Exception e)
		{
			// Any error, such as a malformed integer deep in the tree, drops everything read so
			// far and leaves the list empty.
			Debug.Log("GameEnginePropertyList: cannot read property list, " + e.Message);
			values = new Dictionary<string, object>();
		}
	}

	public string SaveToString()
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		settings.IndentChars = "\t";
		settings.Encoding = new UTF8Encoding(false);

		using (MemoryStream stream = new MemoryStream())
		{
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();
				writer.WriteDocType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null);
				writer.WriteStartElement("plist");
				writer.WriteAttributeString("version", "1.0");
				WriteValue(writer, this);
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			// The encoding has no byte order mark, so the returned string carries no leading mark.
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private static XmlElement FirstChildElement(XmlNode node)
	{
		foreach (XmlNode child in node.ChildNodes)
		{
			if (child is XmlElement)
			{
				return (XmlElement)child;
			}
		}
		return null;
	}

	private static void ReadDictionary(XmlElement element, GameEnginePropertyList list)
	{
		string key = null;
		foreach (XmlNode child in element.ChildNodes)
		{
			XmlElement childElement = child as XmlElement;
			if (childElement == null)
			{
				continue;
			}
			// Keys and values alternate, and a value is stored under the last key, which it then
			// clears. A value without a preceding key is skipped, two keys in a row keep only the
			// second, and a repeated key keeps its last value.
			if (childElement.Name == "key")
			{
				key = childElement.InnerText;
			}
			else if (key != null)
			{
				list.values[key] = ReadValue(childElement);
				key = null;
			}
		}
	}

	private static object ReadValue(XmlElement element)
	{
		string text = element.InnerText;
		switch (element.Name)
		{
			case "dict":
				GameEnginePropertyList list = new GameEnginePropertyList();
				ReadDictionary(element, list);
				return list;
			case "array":
				ArrayList array = new ArrayList();
				foreach (XmlNode child in element.ChildNodes)
				{
					if (child is XmlElement)
					{
						array.Add(ReadValue((XmlElement)child));
					}
				}
				return array;
			case "integer":
				long number = long.Parse(text.Trim(), CultureInfo.InvariantCulture);
				// Integers that fit in 32 bits come back as int and larger ones as long; e.g.
				// 5000000000 stays long.
				return (number >= int.MinValue && number <= int.MaxValue) ? (object)(int)number : number;
			case "real":
				return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
			case "true":
				return true;
			case "false":
				return false;
			case "date":
				// Dates are read as UTC and turned into local time. DateTime.MinValue is kept
				// unconverted, so it survives a round trip unchanged.
				DateTime date = DateTime.Parse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
				return (date == DateTime.MinValue) ? DateTime.MinValue : date.ToLocalTime();
			case "data":
				return Convert.FromBase64String(text.Trim());
			default:
				// string elements and any unknown tag come back as their text.
				return text;
		}
	}

	private static void WriteValue(XmlWriter writer, object value)
	{
		if (value is GameEnginePropertyList)
		{
			writer.WriteStartElement("dict");
			foreach (KeyValuePair<string, object> pair in ((GameEnginePropertyList)value).values)
			{
				writer.WriteElementString("key", pair.Key);
				WriteValue(writer, pair.Value);
			}
			writer.WriteEndElement();
		}
		else if (value is IList && !(value is byte[]))
		{
			writer.WriteStartElement("array");
			foreach (object item in (IList)value)
			{
				WriteValue(writer, item);
			}
			writer.WriteEndElement();
		}
		else if (value is bool)
		{
			writer.WriteStartElement((bool)value ? "true" : "false");
			writer.WriteEndElement();
		}
		else if (value is DateTime)
		{
			DateTime date = (DateTime)value;
			// Written in UTC with a Z suffix, mirroring the conversion in ReadValue.
			date = (date == DateTime.MinValue) ? DateTime.MinValue : date.ToUniversalTime();
			writer.WriteElementString("date", date.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
		}
		else if (value is int || value is long || value is short || value is byte)
		{
			writer.WriteElementString("integer", Convert.ToString(value, CultureInfo.InvariantCulture));
		}
		else if (value is float || value is double)
		{
			// "R" keeps enough digits to reparse the same double; floats come back as double after
			// a reload.
			writer.WriteElementString("real", Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is byte[])
		{
			writer.WriteElementString("data", Convert.ToBase64String((byte[])value));
		}
		else
		{
			// null is written as an empty string, and any other type as its ToString text.
			writer.WriteElementString("string", (value == null) ? string.Empty : value.ToString());
		}
	}

	#endregion

	#region Values

	/// <summary>
	/// The value of a key, or of a path of keys through nested dictionaries ("Pricing/AppIsFree").
	/// </summary>
	public object GetValueForPath(string path, object defaultValue = null)
	{
		if (string.IsNullOrEmpty(path))
		{
			return defaultValue;
		}

		object value;
		// The whole path is first tried as a single key, so a key stored with a slash in it wins
		// over the nested path.
		if (values.TryGetValue(path, out value))
		{
			return value;
		}

		GameEnginePropertyList list = this;
		// Each part descends one level: for "Pricing/AppIsFree" it reads Pricing, which must be a
		// dictionary, then AppIsFree inside it. A missing part, or a non-dictionary in the middle,
		// answers defaultValue.
		foreach (string key in path.Split('/'))
		{
			if (list == null || !list.values.TryGetValue(key, out value))
			{
				return defaultValue;
			}
			list = value as GameEnginePropertyList;
		}
		return value;
	}

	public bool ContainsKey(string key)
	{
		// A key whose stored value is null counts as absent; paths work too.
		return GetValueForPath(key, null) != null;
	}

	public string getString(string key, string defaultValue = null)
	{
		object value = GetValueForPath(key, null);
		// Dictionaries and arrays answer the default rather than their type name. Other values use
		// invariant text, e.g. true becomes "True".
		if (value == null || value is GameEnginePropertyList || value is ArrayList)
		{
			return defaultValue;
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public int getInt(string key, int defaultValue = 0)
	{
		object value = GetValueForPath(key, null);
		try
		{
			// Convert rounds reals to the nearest integer, ties to even (2.5 gives 2, 2.7 gives
			// 3). Non-numeric text or an out-of-range value answers the default.
			return (value == null) ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	public float getFloat(string key, float defaultValue = 0.0f)
	{
		object value = GetValueForPath(key, null);
		try
		{
			return (value == null) ? defaultValue : Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	public bool getBool(string key, bool defaultValue = false)
	{
		object value = GetValueForPath(key, null);
		try
		{
			// Strings must read "true" or "false" in any letter case, and numbers are false only
			// when zero. Anything else answers the default.
			return (value == null) ? defaultValue : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	public DateTime getDate(string key, DateTime defaultValue)
	{
		object value = GetValueForPath(key, null);
		if (value is DateTime)
		{
			return (DateTime)value;
		}
		DateTime date;
		// Values stored as text rather than dates are parsed with the invariant culture.
		if (value is string && DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
		{
			return date;
		}
		return defaultValue;
	}

	public void setString(string key, string value)
	{
		// A key containing a slash is stored literally, and GetValueForPath's exact-key lookup
		// still finds it.
		values[key] = value;
	}

	public void setInt(string key, int value)
	{
		values[key] = value;
	}

	public void addInt(string key, int value)
	{
		// A missing or unreadable value counts as 0; e.g. a stored 3 plus 2 gives 5.
		values[key] = getInt(key, 0) + value;
	}

	public void setBool(string key, bool value)
	{
		values[key] = value;
	}

	public void setDate(string key, DateTime value)
	{
		values[key] = value;
	}

	#endregion
}
