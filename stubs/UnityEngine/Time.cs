// Stand-in for the Unity engine: UnityEngine.Time (deterministic: 60 frames per simulated second).
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameSeconds = 1f / 60f;
		internal static double s_time;              // scaled
		internal static double s_unscaled;
		internal static double s_levelLoadTime;
		internal static float s_deltaTime = FrameSeconds;
		internal static float s_timeScale = 1f;
		internal static int s_frameCount;

		internal static void Reset()
		{
			s_time = 0;
			s_unscaled = 0;
			s_levelLoadTime = 0;
			s_timeScale = 1f;
			s_deltaTime = FrameSeconds;
			s_frameCount = 0;
		}

		// start of a frame: this frame's delta
		internal static void BeginFrame()
		{
			s_deltaTime = FrameSeconds * s_timeScale;
		}

		// end of a frame: clocks move on
		internal static void EndFrame()
		{
			s_time += s_deltaTime;
			s_unscaled += FrameSeconds;
			s_frameCount++;
		}

		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return FrameSeconds; } }
		public static float time { get { return (float)s_time; } }
		public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value; }
		}
	}
}
