// Stand-in for the Unity engine: Screen, SystemInfo, RenderSettings, QualitySettings, StaticBatchingUtility (a fixed desktop "device").
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Screen
	{
		static int m_Width = 1280;
		static int m_Height = 720;

		public static int width { get { return m_Width; } }
		public static int height { get { return m_Height; } }
		public static float dpi { get { return 160f; } }
		public static int sleepTimeout { get; set; }

		// The display's own resolution; SetResolution does not change it.
		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = 1280;
				r.height = 720;
				return r;
			}
		}

		/// <summary>
		/// This stub ignores the fullscreen argument, while Unity also switches the fullscreen
		/// mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public static class SystemInfo
	{
		static string uniqueId;

		public static string deviceModel { get { return "Stand-in"; } }

		// A stable id for this machine and user: their names hashed, in hex.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueId == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					uniqueId = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return uniqueId;
			}
		}

		public static bool supportsAccelerometer { get { return true; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsShadows { get { return false; } }
	}

	public sealed class RenderSettings : Object
	{
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
	}

	public sealed class QualitySettings : Object
	{
		/// <summary>
		/// This stub does nothing, while Unity switches to the quality level at that index.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
		}
	}

	public sealed class StaticBatchingUtility
	{
		public static void Combine(GameObject[] gos, GameObject staticBatchingRoot)
		{
		}
	}
}
