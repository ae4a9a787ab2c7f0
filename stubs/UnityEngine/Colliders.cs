// Stand-in for the Unity engine (UnityEngine): 2D and 3D box colliders (bounds only, no physics),
// and the mouse and 2D trigger messages Unity sends to the objects that hold them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;

		public abstract Bounds bounds { get; }

		public virtual bool OverlapPoint(Vector2 point) { return Contains2D(bounds, point); }

		internal static bool Contains2D(Bounds b, Vector2 p)
		{
			return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		public override Bounds bounds
		{
			get
			{
				var half = new Vector3(size.x / 2f, size.y / 2f, 0f);
				return BoxBounds(transform, Vector3.zero, half);
			}
		}

		public override bool OverlapPoint(Vector2 point)
		{
			var local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Mathf.Abs(local.x) <= size.x / 2f && Mathf.Abs(local.y) <= size.y / 2f;
		}

		// World-space bounds of a box given in the transform's local space.
		internal static Bounds BoxBounds(Transform transform, Vector3 center, Vector3 half)
		{
			var result = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				result.Encapsulate(transform.TransformPoint(center + corner));
			}
			return result;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return BoxCollider2D.BoxBounds(transform, center, size / 2f); } }
	}

	internal static class MouseAndTriggers
	{
		const int IgnoreRaycastLayer = 2;
		// As in Unity, 3D colliders (index 0) and 2D colliders (index 1) each have their own topmost hit.
		static readonly Component[] _hover = new Component[2];
		static readonly Component[] _pressed = new Component[2];
		static readonly HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Reset()
		{
			_hover[0] = _hover[1] = _pressed[0] = _pressed[1] = null;
			_touching.Clear();
		}

		// The topmost active collider of a kind under the mouse: nearest the camera, then the latest made.
		static Component HitUnderMouse(Camera camera, bool twoD)
		{
			Vector2 point = camera.ScreenToWorldPoint(Input.mousePosition);
			Component best = null;
			foreach (var c in UnityHost.LiveObjects(twoD ? typeof(Collider2D) : typeof(Collider), false).Cast<Component>())
			{
				// A 3D collider is hit-tested only by the x and y of its world bounds, not by a
				// ray from the camera as in Unity.
				bool hit = c is Collider2D c2 ? c2.enabled && c2.OverlapPoint(point) : ((Collider)c).enabled && Collider2D.Contains2D(((Collider)c).bounds, point);
				if (!hit || c._gameObject.layer == IgnoreRaycastLayer) continue;
				if (best == null || c.transform.position.z <= best.transform.position.z) best = c;
			}
			return best;
		}

		internal static void SendMouseMessages()
		{
			var camera = Camera.main;
			for (int i = 0; i < 2; i++)
				SendMouseMessages(camera == null ? null : HitUnderMouse(camera, i == 1), ref _hover[i], ref _pressed[i]);
		}

		static void SendMouseMessages(Component hit, ref Component hover, ref Component pressed)
		{
			if (!Alive(hover)) hover = null;
			if (!Alive(pressed)) pressed = null;
			if (hit != hover)
			{
				if (hover != null) UnityHost.SendToObject(hover._gameObject, "OnMouseExit");
				hover = hit;
				if (hit != null) UnityHost.SendToObject(hit._gameObject, "OnMouseEnter");
			}
			if (Alive(hover)) UnityHost.SendToObject(hover._gameObject, "OnMouseOver");
			if (Input.GetMouseButtonDown(0) && Alive(hover))
			{
				pressed = hover;
				UnityHost.SendToObject(pressed._gameObject, "OnMouseDown");
			}
			if (Input.GetMouseButton(0) && Alive(pressed)) UnityHost.SendToObject(pressed._gameObject, "OnMouseDrag");
			// Unlike Unity, this stub sends no OnMouseUpAsButton when the button is released over
			// the pressed object.
			if (Input.GetMouseButtonUp(0) && pressed != null)
			{
				if (Alive(pressed)) UnityHost.SendToObject(pressed._gameObject, "OnMouseUp");
				pressed = null;
			}
		}

		static bool Alive(Component c) { return c != null && c._gameObject.activeInHierarchy; }

		internal static void SendTriggerMessages()
		{
			var colliders = UnityHost.LiveObjects(typeof(Collider2D), false).Cast<Collider2D>().Where(c => c.enabled).ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					// Pairs need no Rigidbody2D and are tested only by their axis-aligned world
					// bounds, whereas Unity needs a Rigidbody2D on one side and tests the actual
					// shapes.
					if ((a.isTrigger || b.isTrigger) && a._gameObject != b._gameObject && Overlap(a.bounds, b.bounds)) now.Add((a, b));
				}
			foreach (var pair in _touching.Where(p => !now.Contains(p)).ToArray()) Send(pair, "OnTriggerExit2D");
			foreach (var pair in now) Send(pair, _touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			_touching.Clear();
			_touching.UnionWith(now);
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
		}

		// To both sides that are still there and active.
		static void Send((Collider2D, Collider2D) pair, string message)
		{
			var (a, b) = pair;
			if (!a._destroyed && a._gameObject.activeInHierarchy) UnityHost.SendToObject(a._gameObject, message, b);
			if (!b._destroyed && b._gameObject.activeInHierarchy) UnityHost.SendToObject(b._gameObject, message, a);
		}
	}
}
