// Stand-in for the Unity engine (UnityEngine): ParticleSystem and collision events, plain holders (no particles are simulated).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate { get; set; } = 10f;
		public Color startColor { get; set; } = Color.white;
	}

	public struct ParticleCollisionEvent
	{
		public Vector3 intersection;
		public Vector3 velocity;
	}

	/// <summary>No particles collide here, so there are never any events.</summary>
	public static class ParticlePhysicsExtensions
	{
		public static int GetSafeCollisionEventSize(this ParticleSystem ps) => 0;
		public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents) => 0;
	}
}
