// Stand-in for the Unity engine (UnityEngine): Rect, a 2D rectangle value.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		[SerializeField] private float m_XMin;
		[SerializeField] private float m_YMin;
		[SerializeField] private float m_Width;
		[SerializeField] private float m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		public float xMin => m_XMin;
		public float yMin => m_YMin;

		public override string ToString() => string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_XMin, m_YMin, m_Width, m_Height);
	}
}
