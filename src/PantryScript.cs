/*
 * Crossfades the boiler and torch loops while the player is inside this 2D trigger. It also passes
 * the same inside flag to the drips, so they only play then.
 */
using UnityEngine;

namespace LostInBardo {
	public class PantryScript : MonoBehaviour {
		public Pantry_Drips drips;

		public AudioSource boiler, torch;

		private bool enter;

		public void ToKitchen() {
			float t = 0;

			// At 60 frames per second t is about 0.083, so each frame closes about 8% of the gap
			// to the target volume.
			t += Time.deltaTime * 5;

			boiler.volume = Mathf.Lerp(boiler.volume, 0.5f, t);

			torch.volume = Mathf.Lerp(torch.volume, 1f, t);
		}

		public void OutKitchen() {
			float t = 0;

			t += Time.deltaTime * 5;

			boiler.volume = Mathf.Lerp(boiler.volume, 1f, t);

			torch.volume = Mathf.Lerp(torch.volume, 0.5f, t);
		}

		void OnTriggerEnter2D(Collider2D col) {
			if(col.GetComponent<PlayerController>()) {
				enter = true;

				drips.playerEnter = true;
			}
		}

		void OnTriggerExit2D(Collider2D col) {
			if(col.GetComponent<PlayerController>()) {
				enter = false;

				drips.playerEnter = false;
			}
		}

		void Update() {
			if(enter) { ToKitchen(); } else { OutKitchen(); }
		}
	}
}
