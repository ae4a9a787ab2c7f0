// Stand-in for the Unity engine (UnityEngine): Transform hierarchy and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform() { }

		internal void CopyFrom(Transform other)
		{
			_localPosition = other._localPosition;
			_localRotation = other._localRotation;
			_localScale = other._localScale;
			_parent = other._parent;
			if ((object)_parent != null) _parent._children[_parent._children.IndexOf(other)] = this;
			_children.AddRange(other._children);
			foreach (var child in _children) child._parent = this;
		}

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			var p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
			return (object)_parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			if ((object)_parent != null) point = _parent.InverseTransformPoint(point);
			var p = Quaternion.Inverse(_localRotation) * (point - _localPosition);
			return new Vector3(p.x / _localScale.x, p.y / _localScale.y, p.z / _localScale.z);
		}

		/// <summary>
		/// Read-only here; in Unity, parent also has a setter, which acts like SetParent(value).
		/// </summary>
		public Transform parent { get { return _parent; } }

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index) { return _children[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var position = this.position;
			var rotation = this.rotation;
			var scale = lossyScale;
			if ((object)_parent != null) _parent._children.Remove(this);
			_parent = parent;
			if ((object)parent != null)
			{
				parent._children.Add(this);
				gameObject.MoveToScene(parent.gameObject._scene);
				gameObject.SetAsset(parent.gameObject._isAsset);
			}
			if (worldPositionStays)
			{
				this.position = position;
				this.rotation = rotation;
				var parentScale = (object)parent == null ? Vector3.one : parent.lossyScale;
				_localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
			}
			UnityHost.RefreshTree(gameObject);
		}

		public Transform Find(string name)
		{
			var current = this;
			foreach (var part in name.Split('/'))
			{
				var next = current._children.Find(child => child._gameObject._name == part);
				if ((object)next == null) return null;
				current = next;
			}
			return current;
		}
	}

	public class RectTransform : Transform
	{
		internal RectTransform() { }

		public Vector2 anchoredPosition
		{
			// Anchors and pivot are ignored, so this is only localPosition's x and y; Unity
			// measures anchoredPosition from the anchor reference point.
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
