// Stand-in for the ProCamera2D camera package: the camera that follows its targets, and its targets.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	/// <summary>
	/// Sits on the camera. Each frame, in LateUpdate, it moves toward the influence-weighted centre
	/// of its targets on each axis, keeping its z; an axis whose influences sum to 0 stays put.
	/// </summary>
	public class ProCamera2D : MonoBehaviour
	{
		private static ProCamera2D _instance;

		/// <summary>
		/// Seconds over which the camera closes the gap to its targets; 0 follows them at once.
		/// </summary>
		private const float FollowSmoothness = 0.15f;

		public List<CameraTarget> CameraTargets = new List<CameraTarget>();

		/// <summary>
		/// The camera of the scene, found on first use.
		/// </summary>
		public static ProCamera2D Instance
		{
			get { return _instance != null ? _instance : (_instance = FindObjectOfType<ProCamera2D>()); }
		}

		public Camera GameCamera
		{
			get { return GetComponent<Camera>(); }
		}

		/// <summary>
		/// The duration is not used: the camera's follow smoothing blends the change.
		/// </summary>
		public void AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default(Vector2))
		{
			CameraTargets.Add(new CameraTarget
			{
				TargetTransform = targetTransform,
				TargetInfluenceH = targetInfluenceH,
				TargetInfluenceV = targetInfluenceV,
				TargetOffset = targetOffset
			});
		}

		public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
		{
			CameraTargets.RemoveAll(target => target.TargetTransform == targetTransform);
		}

		public void RemoveAllCameraTargets(float duration = 0f)
		{
			CameraTargets.Clear();
		}

		public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
		{
			transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
		}

		/// <summary>
		/// Targets whose objects were destroyed are skipped.
		/// </summary>
		private void LateUpdate()
		{
			float x = 0f, y = 0f, h = 0f, v = 0f;
			foreach (var target in CameraTargets)
			{
				if (target.TargetTransform == null)
				{
					continue;
				}

				var targetPos = (Vector2)target.TargetTransform.position + target.TargetOffset;
				x += targetPos.x * target.TargetInfluenceH;
				y += targetPos.y * target.TargetInfluenceV;
				h += target.TargetInfluenceH;
				v += target.TargetInfluenceV;
			}

			var position = transform.position;
			var t = Time.deltaTime / FollowSmoothness;
			if (h > 0f) position.x = Mathf.Lerp(position.x, x / h, t);
			if (v > 0f) position.y = Mathf.Lerp(position.y, y / v, t);
			transform.position = position;
		}
	}

	/// <summary>
	/// A transform the camera follows, weighted by its horizontal and vertical influence.
	/// </summary>
	public class CameraTarget
	{
		public Transform TargetTransform;

		public float TargetInfluenceH = 1f;

		public float TargetInfluenceV = 1f;

		public Vector2 TargetOffset;

		public CameraTarget Clone()
		{
			return (CameraTarget)MemberwiseClone();
		}
	}

	/// <summary>
	/// Base of the camera's extensions.
	/// </summary>
	public class BasePC2D : MonoBehaviour
	{
		public ProCamera2D ProCamera2D
		{
			get { return ProCamera2D.Instance; }
		}
	}
}
