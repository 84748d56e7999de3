// Stand-in for the Prime31 iCloud plugin (key-value cloud store): the key-values are kept in icloud.txt in
// Application.persistentDataPath, beside PlayerPrefs, written on Save. Global namespace: the game calls it
// from files without `using Prime31`.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class iCloudBinding
{
	// key -> { type, value as text }
	static Dictionary<string, string[]> values;
	static string loadedFrom;

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "icloud.txt"); }
	}

	// The store of the current data folder (read again when the folder changes).
	static Dictionary<string, string[]> Values
	{
		get
		{
			if (values == null || loadedFrom != FilePath)
			{
				Load();
			}
			return values;
		}
	}

	static void Load()
	{
		loadedFrom = FilePath;
		values = File.Exists(loadedFrom)
			? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(loadedFrom))
			: new Dictionary<string, string[]>();
	}

	public static void Init()
	{
		Load();
	}

	public static void Save()
	{
		File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}

	public static void DeleteAll()
	{
		Values.Clear();
	}

	public static void DeleteKey(string key)
	{
		Values.Remove(key);
	}

	public static bool HasKey(string key)
	{
		return Values.ContainsKey(key);
	}

	public static void SetInt(string key, int value)
	{
		Values[key] = new string[] { "int", value.ToString(CultureInfo.InvariantCulture) };
	}

	public static void SetFloat(string key, float value)
	{
		Values[key] = new string[] { "float", value.ToString("R", CultureInfo.InvariantCulture) };
	}

	public static void SetString(string key, string value)
	{
		Values[key] = new string[] { "string", value ?? "" };
	}

	public static int GetInt(string key, int defaultValue)
	{
		string text = Get(key, "int");
		return text == null ? defaultValue : int.Parse(text, CultureInfo.InvariantCulture);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		string text = Get(key, "float");
		return text == null ? defaultValue : float.Parse(text, CultureInfo.InvariantCulture);
	}

	public static string GetString(string key, string defaultValue)
	{
		string text = Get(key, "string");
		return text == null ? defaultValue : text;
	}

	// The value's text when the key holds a value of that type.
	static string Get(string key, string type)
	{
		string[] entry;
		if (Values.TryGetValue(key, out entry) && entry[0] == type)
		{
			return entry[1];
		}
		return null;
	}
}
