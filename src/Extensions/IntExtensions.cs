/*
 * Clamps an int into [min, max] through Mathf.Clamp's integer overload.
 */
using UnityEngine;

namespace LostInBardo.Extensions
{
	public static class IntExtensions
	{
		public static int Clamp(this int value, int min, int max)
		{
			return Mathf.Clamp(value, min, max);
		}
	}
}
