// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with Unity's null rules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal int _id;
		internal bool _destroyed;
		internal string _name = "";

		public Object()
		{
			_id = ++_nextId;
			UnityHost.AllObjects.Add(this);
		}

		/// <summary>
		/// A destroyed object still gives and takes its name here, while Unity throws a
		/// MissingReferenceException when the name of a destroyed object is used.
		/// </summary>
		public string name
		{
			get { return this is Component c && (object)c._gameObject != null ? c._gameObject._name : _name; }
			set { if (this is Component c && (object)c._gameObject != null) c._gameObject._name = value; else _name = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return (object)o == null || o._destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return _id; }

		// A shallow copy that is a new engine object.
		internal Object CloneObject()
		{
			var copy = (Object)MemberwiseClone();
			copy._id = ++_nextId;
			copy._destroyed = false;
			UnityHost.AllObjects.Add(copy);
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent: parent);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			UnityHost.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			UnityHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if ((object)go == null) return;
			if ((object)go.transform._parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return UnityHost.LiveObjects(type, false).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return UnityHost.LiveObjects(typeof(T), false).Cast<T>().ToArray();
		}
	}
}
