/*
 * Plays the drip sound on each particle collision while the pantry has flagged the player inside,
 * with pitch varied between 0.9 and 1.1.
 */
using UnityEngine;

namespace LostInBardo {
	public class Pantry_Drips : MonoBehaviour {
		public bool playerEnter;

		private AudioSource sound;

		void OnParticleCollision(GameObject other) {
			if(playerEnter) {
				sound = GetComponent<AudioSource>();

				sound.Play();

				var vary = Random.Range(0.9f,1.1f);

				sound.pitch = vary;
			}
		}
	}
}
