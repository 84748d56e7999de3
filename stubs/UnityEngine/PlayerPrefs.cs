// Stand-in for the Unity engine: UnityEngine.PlayerPrefs (kept in a file in Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.txt";
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string folder;

		// Reads the prefs kept in that folder (nothing when there is no file yet).
		internal static void LoadFrom(string directory)
		{
			folder = directory;
			values = new Dictionary<string, object>();
			string file = Path.Combine(directory, FileName);
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				string key = Unescape(parts[1]);
				string raw = Unescape(parts[2]);
				switch (parts[0])
				{
					case "int": values[key] = int.Parse(raw, CultureInfo.InvariantCulture); break;
					case "float": values[key] = float.Parse(raw, CultureInfo.InvariantCulture); break;
					default: values[key] = raw; break;
				}
			}
		}

		/// <summary>
		/// Writes each key as one line of type, escaped key and escaped value separated by tabs,
		/// sorted by ordinal key order, to the file LoadFrom read. Unity keeps prefs in a
		/// platform-specific store instead, such as the registry on Windows, not in this file.
		/// </summary>
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			List<string> keys = new List<string>(values.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys)
			{
				object v = values[key];
				string type = v is int ? "int" : v is float ? "float" : "string";
				string raw = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : v is int ? ((int)v).ToString(CultureInfo.InvariantCulture) : (string)v;
				sb.Append(type).Append('\t').Append(Escape(key)).Append('\t').Append(Escape(raw)).Append('\n');
			}
			File.WriteAllText(Path.Combine(folder, FileName), sb.ToString(), new UTF8Encoding(false));
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value) { values[key] = value; }

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetFloat(string key, float value) { values[key] = value; }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value) { values[key] = value ?? ""; }

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static void DeleteKey(string key) { values.Remove(key); }

		public static void DeleteAll() { values.Clear(); }

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
