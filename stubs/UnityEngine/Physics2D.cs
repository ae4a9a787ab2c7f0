// Stand-in for the Unity engine (UnityEngine): 2D rigid bodies and hinge joints, plain holders (no physics is simulated).
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }

		/// <summary>No simulation: the force is ignored.</summary>
		public void AddForce(Vector2 force) { }
	}

	public class HingeJoint2D : Behaviour
	{
#pragma warning disable CS0649 // set as scene data (UnityHost.Set)
		[SerializeField] private float _jointAngle;
		[SerializeField] private float _jointSpeed;
#pragma warning restore CS0649

		public float jointAngle => _jointAngle;
		public float jointSpeed => _jointSpeed;
	}
}
