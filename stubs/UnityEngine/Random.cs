// Stand-in for Unity's Random: one seeded System.Random behind Unity's calls.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		/// <summary>
		/// The same seed gives other numbers here than in Unity.
		/// </summary>
		public static void InitState(int seed) => rng = new System.Random(seed);
		public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static float value => (float)rng.NextDouble();
		public static Vector2 insideUnitCircle
		{
			get { float a = Range(0f, 2 * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
		}
	}
}
