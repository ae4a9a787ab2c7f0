// Stand-in for the ProCamera2D camera package: the extensions the scripts read, and Utils.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// A camera trigger; its area is the bounds of the Collider on the same object.
	/// </summary>
	public class ProCamera2DTriggerInfluence : BasePC2D
	{
		/// <summary>
		/// Whether the point lies inside the trigger's area in x and y.
		/// </summary>
		public bool IsInsideTrigger(Vector2 point)
		{
			var bounds = GetComponent<Collider>().bounds;
			return point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y;
		}
	}

	/// <summary>
	/// Marks the layers whose BoxColliders bound the camera (read by ProCamera2DDefaultPosition).
	/// </summary>
	public class ProCamera2DGeometryBoundaries : BasePC2D
	{
		public LayerMask BoundariesLayerMask;
	}

	/// <summary>
	/// Parallax root of the camera.
	/// </summary>
	public class ProCamera2DParallax : BasePC2D
	{
		/// <summary>
		/// Called when the camera is shifted at once; no layers are drawn here, so there is nothing to move.
		/// </summary>
		public void ShiftRootPosition(Vector2 shift)
		{
		}
	}

	public static class Utils
	{
		/// <summary>
		/// Maps value from fromMin..fromMax to toMin..toMax, clamped. An empty from-range gives
		/// toMax, e.g. a fade part of no duration is at its end at once.
		/// </summary>
		public static float RemapClamp(float value, float fromMin, float fromMax, float toMin, float toMax)
		{
			if (fromMin == fromMax)
			{
				return toMax;
			}
			return Mathf.Lerp(toMin, toMax, (value - fromMin) / (fromMax - fromMin));
		}
	}
}
