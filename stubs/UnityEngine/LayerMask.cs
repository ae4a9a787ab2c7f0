// Stand-in for the Unity engine (UnityEngine): LayerMask, a bit mask of layers.
namespace UnityEngine
{
	[System.Serializable]
	public struct LayerMask
	{
		[SerializeField] private int m_Mask;

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
	}
}
