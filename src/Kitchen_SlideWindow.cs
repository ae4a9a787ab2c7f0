/*
 * Plays the sliding-window sound by its key through the shared sound dispatcher.
 */
using UnityEngine;

namespace LostInBardo {
	public class Kitchen_SlideWindow : MonoBehaviour {
		public void PlaySlideWindowSound() {
			SoundDispatcher.Instance.PlaySound("Kitchen_SlideWindow", false, null);
		}
	}
}
