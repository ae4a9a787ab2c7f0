/*
 * Lets this particle system push 2D bodies: each particle collision adds the particle's velocity
 * times 100 as a force on the hit object's Rigidbody2D. Separately, setting _applyForce pushes
 * this object's own Rigidbody2D once by _force along y.
 */
using UnityEngine;

namespace LostInBardo
{
    public class ParticleMAss : MonoBehaviour
    {
        public bool _applyForce = false;
        public ParticleSystem part;
        public ParticleCollisionEvent[] collisionEvents;
        public float _force = -1000;
        // Use this for initialization
        void Start()
        {
            part = GetComponent<ParticleSystem>();
            collisionEvents = new ParticleCollisionEvent[16];
        }

        void OnParticleCollision(GameObject other)
        {
            int safeLength = ParticlePhysicsExtensions.GetSafeCollisionEventSize(part);
            // The event buffer starts at 16 and grows to the size the system reports as safe, so
            // GetCollisionEvents has room to write every event.
            if (collisionEvents.Length < safeLength)
            {
                collisionEvents = new ParticleCollisionEvent[safeLength];
            }
            int numCollisionEvents = ParticlePhysicsExtensions.GetCollisionEvents(part, other, collisionEvents);

            Rigidbody2D rb = other.GetComponent<Rigidbody2D>();
            int i = 0;
            while (i < numCollisionEvents)
            {
                if (rb)
                {
                    Vector3 pos = collisionEvents[i].intersection;
                    // For example, a particle moving at (0, -2, 0) adds (0, -200); objects without
                    // a Rigidbody2D get no force.
                    Vector3 force = collisionEvents[i].velocity * 100;
                    rb.AddForce(new Vector2(force.x, force.y));
                }
                i++;
            }
        }

        public void Update()
        {
            if (!_applyForce)
            {
                return;
            }

            // The flag is cleared first, so each time it is set gives exactly one push; the
            // default _force of -1000 pushes downward.
            _applyForce = false;
            ApplyForce(10);
        }

        void ApplyForce(int numCollisions)
        {
            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            rb.AddForce(new Vector2(0, _force));
        }
    }
}
