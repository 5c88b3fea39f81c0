// Stand-in for Unity's engine: Time (a simulated clock of 1/30 s frames).
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time;
		internal static double s_unscaledTime;
		internal static float s_timeScale = 1f;
		internal static int s_frameCount;

		public static float time { get { return (float)s_time; } }
		/// <summary>
		/// Both deltas are fixed here; Unity measures each real frame.
		/// </summary>
		public static float deltaTime { get { return EngineHost.FrameTime * s_timeScale; } }
		public static float unscaledTime { get { return (float)s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }
		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}
	}
}
