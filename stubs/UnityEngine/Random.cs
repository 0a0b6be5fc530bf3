// Stand-in for Unity's UnityEngine.Random (seedable with InitState).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		public static void InitState(int seed) { s_Random = new System.Random(seed); }
		public static float value { get { return (float)s_Random.NextDouble(); } }
		public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive); }
		public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive); }
		public static Vector2 insideUnitCircle { get { var a = value * Mathf.PI * 2f; var r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
		public static Color ColorHSV() { return Color.HSVToRGB(value, value, value); }
	}
}
