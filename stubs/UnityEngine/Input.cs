// Stand-in for the Unity engine (UnityEngine): Input and KeyCode, set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<KeyCode, bool>> _pending = new List<KeyValuePair<KeyCode, bool>>();
		static float _scroll;
		internal static float PendingScroll;

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

		/// <summary>
		/// Only the scroll wheel is read and every other axis gives 0, while Unity throws for an
		/// axis not set up in its input settings.
		/// </summary>
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? _scroll : 0f; }

		internal static KeyCode MouseKey(int button) { return KeyCode.Mouse0 + button; }

		internal static void Press(KeyCode key) { _pending.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
		internal static void Release(KeyCode key) { _pending.Add(new KeyValuePair<KeyCode, bool>(key, false)); }

		// The host's presses and releases become this frame's edges.
		internal static void BeginFrame()
		{
			foreach (var change in _pending)
			{
				if (change.Value && _held.Add(change.Key)) _down.Add(change.Key);
				if (!change.Value && _held.Remove(change.Key)) _up.Add(change.Key);
			}
			_pending.Clear();
			_scroll = PendingScroll;
			PendingScroll = 0f;
		}

		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			_scroll = 0f;
		}

		internal static void Reset()
		{
			_held.Clear();
			_pending.Clear();
			EndFrame();
			PendingScroll = 0f;
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode { None = 0, Escape = 27, W = 119, Mouse0 = 323, Mouse1 = 324 }
}
