// Stand-in for the Unity engine: UnityEngine.Application (paths, reachability, level loading, quit) and the yield instructions.
using System;
using System.Collections;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		public static string persistentDataPath { get { return Engine.s_persistentDataPath; } }

		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }

		public static int targetFrameRate { get; set; }

		// Takes effect at the start of the next frame.
		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name, null);
		}

		// Done on the next frame.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLoad(levelName, op);
			return op;
		}

		public static void Quit()
		{
			Engine.DoQuit();
		}

		public static void OpenURL(string url)
		{
			// Only prints the address here; Unity opens it with the system's handler, such as a
			// browser.
			Console.WriteLine("[Application] OpenURL " + url);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_name;
		internal bool m_done;
		internal object m_wait;
		internal int m_yieldFrame;
		internal double m_waitUntil;

		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Only 0 or 1 here; Unity also reports values in between while a load runs.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
	}
}
