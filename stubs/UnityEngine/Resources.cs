// Stand-in for the Unity engine: UnityEngine.Resources and TextAsset (files under the Resources folder; prefabs from the host's registry).
using System.IO;
using System.Text;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			using (StreamReader r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
				text = r.ReadToEnd();
		}

		public string text { get; }
	}

	// Text files (by path without extension) under Engine.ResourcesFolder, else the host's prefab of that path;
	// the scripts load no other kind.
	public static class Resources
	{
		static readonly string[] extensions = { ".txt", ".xml", ".json" };

		public static Object Load(string path)
		{
			TextAsset t = LoadText(path);
			if (t != null) return t;
			return Engine.GetPrefab(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(TextAsset)) return LoadText(path) as T;
			return Engine.GetPrefab(path) as T;
		}

		// Nothing is kept between loads, so there is nothing to unload.
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_done = true;
			return op;
		}

		static TextAsset LoadText(string path)
		{
			string full = Path.Combine(Engine.ResourcesFolder, path);
			foreach (string ext in extensions)
				if (File.Exists(full + ext)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(full + ext));
			return null;
		}
	}
}
