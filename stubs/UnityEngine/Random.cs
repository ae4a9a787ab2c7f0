// Stand-in for the Unity engine (UnityEngine): Random, a static random number source (System.Random based).
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		/// <summary>Between min and max, both included.</summary>
		public static float Range(float min, float max) => min + (max - min) * (float)(_random.Next(0, 16777217) / 16777216.0);

		/// <summary>Between min (included) and max (excluded); min when max is not above it.</summary>
		public static int Range(int min, int max) => max > min ? _random.Next(min, max) : min;
	}
}
