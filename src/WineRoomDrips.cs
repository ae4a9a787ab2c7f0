/*
 * Plays the drip sound on every particle collision, with pitch varied between 1 and 1.1.
 */
using UnityEngine;

namespace LostInBardo {
	public class WineRoomDrips : MonoBehaviour {
		private AudioSource sound;

		void Start() { sound = GetComponent<AudioSource>(); }

		void OnParticleCollision(GameObject other) {
			sound.Play();

			var vary = Random.Range(1f, 1.1f);

			sound.pitch = vary;
		}
	}
}
