// Stand-in for the Unity engine: UnityEngine.Resources and TextAsset (files under the Resources folder; prefabs from the host's registry).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];
		internal string m_text = "";

		public TextAsset() { }

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
			using (StreamReader r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
				m_text = r.ReadToEnd();
		}

		public string text { get { return m_text; } }
		public byte[] bytes { get { return m_bytes; } }

		public override string ToString()
		{
			return m_text;
		}
	}

	public static class Resources
	{
		static readonly string[] extensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();
		static Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		internal static void Clear()
		{
			texts.Clear();
			placeholders.Clear();
		}

		public static Object Load(string path)
		{
			TextAsset t = LoadText(path);
			if (t != null) return t;
			return Engine.GetPrefab(path);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == null || systemTypeInstance == typeof(Object)) return Load(path);
			if (systemTypeInstance == typeof(TextAsset)) return LoadText(path);
			GameObject prefab = Engine.GetPrefab(path);
			if (systemTypeInstance == typeof(GameObject)) return prefab;
			if (typeof(Component).IsAssignableFrom(systemTypeInstance))
				return prefab == null ? null : prefab.GetComponent(systemTypeInstance);
			if (!typeof(Object).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract) return null;
			// art (Sprite, Texture, Material, Mesh, sounds ...) is not shipped: a blank placeholder stands in
			string key = systemTypeInstance.FullName + "|" + path;
			Object o;
			if (!placeholders.TryGetValue(key, out o) || !o)
			{
				o = (Object)Activator.CreateInstance(systemTypeInstance, true);
				o.name = Path.GetFileName(path);
				placeholders[key] = o;
			}
			return o;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			TextAsset t = assetToUnload as TextAsset;
			if ((object)t == null) return;
			foreach (KeyValuePair<string, TextAsset> kv in new List<KeyValuePair<string, TextAsset>>(texts))
				if (ReferenceEquals(kv.Value, t)) texts.Remove(kv.Key);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_done = true;
			return op;
		}

		static TextAsset LoadText(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			TextAsset t;
			if (texts.TryGetValue(path, out t)) return t;
			string file = FindFile(path);
			if (file == null) return null;
			t = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			texts[path] = t;
			return t;
		}

		// path without extension under the Resources folder; exact case first, then ignoring case
		static string FindFile(string path)
		{
			string root = Engine.ResourcesFolder;
			if (root == null || !Directory.Exists(root)) return null;
			string full = Path.Combine(root, path.Replace('\\', '/'));
			foreach (string ext in extensions)
				if (File.Exists(full + ext)) return full + ext;
			if (File.Exists(full)) return full;
			string dir = Path.GetDirectoryName(full);
			string fileName = Path.GetFileName(full);
			string realDir = FindDir(root, Path.GetRelativePath(root, dir));
			if (realDir == null) return null;
			foreach (string f in Directory.GetFiles(realDir))
			{
				string n = Path.GetFileName(f);
				if (string.Equals(Path.GetFileNameWithoutExtension(n), fileName, StringComparison.OrdinalIgnoreCase) && Array.IndexOf(extensions, Path.GetExtension(n).ToLowerInvariant()) >= 0) return f;
			}
			foreach (string f in Directory.GetFiles(realDir))
				if (string.Equals(Path.GetFileName(f), fileName, StringComparison.OrdinalIgnoreCase)) return f;
			return null;
		}

		static string FindDir(string root, string relative)
		{
			string cur = root;
			if (relative == "." || relative == "") return cur;
			foreach (string part in relative.Split('/', '\\'))
			{
				if (part == "" || part == ".") continue;
				string exact = Path.Combine(cur, part);
				if (Directory.Exists(exact))
				{
					cur = exact;
					continue;
				}
				string found = null;
				foreach (string d in Directory.GetDirectories(cur))
					if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) found = d;
				if (found == null) return null;
				cur = found;
			}
			return cur;
		}
	}
}
