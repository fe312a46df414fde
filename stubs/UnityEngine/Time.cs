// Stand-in for Unity's Time: a fixed step of 1/60 s a frame, no real waiting.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 60f;
		static double scaled, unscaled;
		public static float time { get { return (float)scaled; } }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get { return (float)unscaled; } }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Unlike Unity, where realtimeSinceStartup reads the real clock, this counts 1/60 s per
		/// Advance call and ignores timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			unscaled += 1.0 / 60;
			deltaTime = Step * timeScale;
			scaled += timeScale / 60.0;
		}

		internal static void Reset()
		{
			scaled = unscaled = 0;
			deltaTime = unscaledDeltaTime = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
