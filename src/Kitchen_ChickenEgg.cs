/*
 * Plays the egg sound by its key through the shared sound dispatcher.
 */
using UnityEngine;

namespace LostInBardo {
	public class Kitchen_ChickenEgg : MonoBehaviour {
		public void PlayEggSound() {
			SoundDispatcher.Instance.PlaySound("Kitchen_ChickenEgg", false, null);
		}
	}
}
