/*
 * Starts with a noise clip. Each click waits 0.3 seconds, then plays a tone if the item's state is
 * "Switch3", or one of the first four noise clips at random; a new click cancels a pending wait.
 */
using System.Collections;
using UnityEngine;

namespace LostInBardo {
	public class TVNoise : MonoBehaviour {
		public StateItemData data;

		public AudioSource tv;

		public AudioClip tone;

		public AudioClip[] noise;

		void Start() {
			tv.clip = noise[3];

			tv.Play();
		}

		IEnumerator WaitNChange() {
			yield return new WaitForSeconds(.3f);

			if(data.CurrentState.Name == "Switch3") {
				tv.clip = tone;

				tv.Play();
			} else {
				tv.clip = noise[Random.Range(0, 4)];

				tv.Play();
			}
		}

		void OnMouseDown() {
			StopAllCoroutines();

			StartCoroutine(WaitNChange());
		}
	}
}
