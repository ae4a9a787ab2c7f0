// Stand-in for the Unity engine (UnityEngine): GameObject, its components, active state, tags and the Find functions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _isAsset;
		internal SceneData _scene;
		string _tag = "Untagged";

		/// <summary>
		/// A plain field in this stub with no range check, whereas Unity's layer setter accepts
		/// only 0 to 31.
		/// </summary>
		public int layer;

		public GameObject(string name)
		{
			_name = name;
			_scene = UnityHost.SceneForNewObjects;
			var transform = new Transform();
			transform._gameObject = this;
			_components.Add(transform);
			UnityHost.GameObjects.Add(this);
		}

		public Transform transform { get { return (Transform)_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return new Scene(_isAsset ? null : _scene); } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && ((object)transform._parent == null || transform._parent._gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			UnityHost.RefreshTree(this);
		}

		/// <summary>
		/// Any string is accepted and compared here, whereas Unity rejects a tag not defined in the
		/// project when setting or comparing it.
		/// </summary>
		public string tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public bool CompareTag(string tag) { return _tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					if (required != null && !required.IsAbstract && GetComponent(required) == null) AddComponent(required);
			if (type == typeof(RectTransform)) return MakeRectTransform();
			var component = (Component)Activator.CreateInstance(type, true);
			component._gameObject = this;
			_components.Add(component);
			UnityHost.ComponentAdded(component);
			return component;
		}

		// Unity replaces the plain Transform with a RectTransform.
		RectTransform MakeRectTransform()
		{
			var old = transform;
			if (old is RectTransform rect) return rect;
			rect = new RectTransform();
			rect._gameObject = this;
			rect.CopyFrom(old);
			_components[0] = rect;
			old._destroyed = true;
			UnityHost.AllObjects.Remove(old);
			return rect;
		}

		public T GetComponent<T>()
		{
			foreach (var component in _components)
				if (component is T found) return found;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return _components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(_components.OfType<T>());
			foreach (var child in transform._children.ToArray()) child._gameObject.CollectInChildren(list, includeInactive);
		}

		// Moves this object and its children to another scene.
		internal void MoveToScene(SceneData scene)
		{
			_scene = scene;
			foreach (var child in transform._children) child._gameObject.MoveToScene(scene);
		}

		internal void SetAsset(bool isAsset)
		{
			_isAsset = isAsset;
			foreach (var child in transform._children) child._gameObject.SetAsset(isAsset);
		}

		static IEnumerable<GameObject> SceneObjects()
		{
			return UnityHost.GameObjects.Where(go => !go._destroyed && !go._isAsset).ToArray();
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				var rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (var root in SceneObjects().Where(go => (object)go.transform._parent == null && go._name == rootName))
				{
					var found = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
					if ((object)found != null && found._gameObject.activeInHierarchy) return found._gameObject;
				}
				return null;
			}
			return SceneObjects().FirstOrDefault(go => go._name == name && go.activeInHierarchy);
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			return SceneObjects().FirstOrDefault(go => go._tag == tag && go.activeInHierarchy);
		}
	}
}
