/*
 * On start, moves the ProCamera2D camera once to a position worked out from its first camera
 * target. The target's position is first snapped toward the nearest trigger influence. It is then
 * shifted so the camera's view rectangle stays within the open area formed by the box colliders on
 * the geometry boundaries layer. Start checks the singleton instance, and SetCameraPosition
 * computes the position right away. WaitAndSetPosition applies it one frame later in a coroutine.
 * With no target nothing moves, and with no geometry boundaries component on this object the
 * trigger-adjusted position is used unchanged.
 */
namespace LostInBardo
{
	using System.Collections;
	using System.Linq;

	using UnityEngine;

	using Com.LuisPedroFonseca.ProCamera2D;


	public class ProCamera2DDefaultPosition : BasePC2D
	{
		public static string ExtensionName = "Auto Set Default Position";


		void Start()
		{
			if (ProCamera2D.Instance == null)
			{
				Debug.LogError("[ProCamera2DDefaultPosition] Failed to fiund ProCamera2D Instance!");
				return;
			}

			SetCameraPosition();
		}

		void SetCameraPosition()
		{
			if (ProCamera2D.Instance == null)
			{
				Debug.LogError("[ProCamera2DDefaultPosition] Failed to fiund ProCamera2D Instance!");
				return;
			}

			// Only the first registered target counts; with an empty target list the camera stays
			// where it is.
			var fTarget = ProCamera2D.CameraTargets.FirstOrDefault();
			if (fTarget != null)
			{
				StartCoroutine(WaitAndSetPosition(CalculateCameraPosition(ProCamera2D.Instance, fTarget.TargetTransform)));
			}
		}

		private Vector2 CalculateCameraPosition(ProCamera2D camera, Transform cameraTarget)
		{
			Vector2 closestTriggerPosition = CalculateClosestTriggerPosition(cameraTarget.position);

			return CalculateBoundedPosition(closestTriggerPosition, camera.GameCamera.orthographicSize, camera.GameCamera.aspect);
		}

		/// <summary>
		/// Picks the trigger influence whose transform is nearest in straight-line distance,
		/// keeping the first found on ties. If the target is inside that trigger, the result is the
		/// trigger's center; if outside, only y comes from the trigger and x stays the target's.
		/// With no triggers in the scene the target position is returned as is.
		/// </summary>
		private static Vector2 CalculateClosestTriggerPosition(Vector2 targetPosition)
		{
			var neareastTriggerDistance = float.MaxValue;
			ProCamera2DTriggerInfluence neareastTrigger = null;
			var influences = FindObjectsOfType<ProCamera2DTriggerInfluence>();
			foreach (var triggerInfluence in influences)
			{
				var distance = Vector2.Distance(targetPosition, triggerInfluence.transform.position);
				if (distance < neareastTriggerDistance)
				{
					neareastTriggerDistance = distance;
					neareastTrigger = triggerInfluence;
				}
			}

			var destinationPosition = targetPosition;
			if (neareastTrigger != null)
			{
				if (neareastTrigger.IsInsideTrigger(destinationPosition))
				{
					destinationPosition = neareastTrigger.transform.position;
				}
				else
				{
					destinationPosition.Set(destinationPosition.x, neareastTrigger.transform.position.y);
				}
			}

			return destinationPosition;
		}

		private Vector2 CalculateBoundedPosition(Vector2 cameraPosition, float cameraOrthoSize, float aspect)
		{
			// View rectangle of the camera: an orthographic size of 5 at aspect 1.6 gives
			// half-extents of 8 by 5.
			var bounds = new Bounds()
			{
				center = new Vector2(cameraPosition.x, cameraPosition.y),
				extents = new Vector2(cameraOrthoSize * aspect, cameraOrthoSize)
			};

			var boundariesMono = GetComponent<ProCamera2DGeometryBoundaries>();
			if (boundariesMono == null)
			{
				return cameraPosition;
			}

			var boundariesLayer = boundariesMono.BoundariesLayerMask;

			// A collider passes only when OR-ing its layer bit leaves the mask unchanged, that is,
			// when its layer is already in the mask.
			var boundaries = FindObjectsOfType<BoxCollider>()
				.Where(coll => (boundariesLayer | (1 << coll.gameObject.layer)) == boundariesLayer)
				.Select(x => x.bounds)
				.ToArray();

			// The merged box first grows to cover the view and every boundary. Then each boundary
			// lying wholly left, right, below or above the merged center pulls that edge in to the
			// boundary's near side, leaving the open space between walls. Only the first matching
			// side applies for each boundary.
			var mergedBoundaries = bounds;
			foreach (var boundary in boundaries)
			{
				mergedBoundaries.Encapsulate(boundary);
			}

			foreach (var boundary in boundaries)
			{
				if (boundary.max.x < mergedBoundaries.center.x)
				{
					mergedBoundaries.SetMinMax(new Vector3(boundary.max.x, mergedBoundaries.min.y, mergedBoundaries.min.z), mergedBoundaries.max);
				}
				else if (boundary.min.x > mergedBoundaries.center.x)
				{
					mergedBoundaries.SetMinMax(mergedBoundaries.min, new Vector3(boundary.min.x, mergedBoundaries.max.y, mergedBoundaries.max.z));
				}
				else if (boundary.max.y < mergedBoundaries.center.y)
				{
					mergedBoundaries.SetMinMax(new Vector3(mergedBoundaries.min.x, boundary.max.y, mergedBoundaries.min.z), mergedBoundaries.max);
				}
				else if (boundary.min.y > mergedBoundaries.center.y)
				{
					mergedBoundaries.SetMinMax(mergedBoundaries.min, new Vector3(mergedBoundaries.max.x, boundary.min.y, mergedBoundaries.max.z));
				}
			}

			// A view wider than the open area puts x 0.001 left of the area's center. Otherwise an
			// overflow is pushed back by its size plus 0.001: a view max x of 12 against an area
			// max of 10 moves x left by 2.001. Vertically, only the top edge is checked.
			if (bounds.size.x > mergedBoundaries.size.x)
			{
				cameraPosition -= new Vector2(bounds.center.x - mergedBoundaries.center.x + 0.001f, 0);
			}
			else if (bounds.max.x > mergedBoundaries.max.x)
			{
				cameraPosition -= new Vector2(bounds.max.x - mergedBoundaries.max.x + 0.001f, 0);
			}
			else if (bounds.min.x < mergedBoundaries.min.x)
			{
				cameraPosition += new Vector2(mergedBoundaries.min.x - bounds.min.x + 0.001f, 0);
			}

			if (bounds.max.y > mergedBoundaries.max.y)
			{
				cameraPosition -= new Vector2(0, bounds.max.y - mergedBoundaries.max.y + 0.001f);
			}

			return cameraPosition;
		}

		private IEnumerator WaitAndSetPosition(Vector2 position)
		{
			// The position was fixed before this wait, so it reflects the scene as it was at
			// Start.
			yield return null;
			ProCamera2D.MoveCameraInstantlyToPosition(position);
			yield break;
		}
	}
}
