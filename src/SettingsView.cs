/*
 * Binds the settings menu controls to audio and display state. Awake first copies the current
 * music and sound volumes and the fullscreen flag into the controls, then subscribes the handlers.
 * Because the handlers are added last, those initial assignments don't run through them.
 */
namespace LostInBardo
{
	using UnityEngine;
	using UnityEngine.UI;

	public class SettingsView : MonoBehaviour
	{
		[SerializeField]
		private Slider _musicVolume = null;
		[SerializeField]
		private Slider _soundVolume = null;
		[SerializeField]
		private Toggle _fullscreenToggle = null;

		private void Awake()
		{
			_musicVolume.value = SoundDispatcher.Instance.MusicVolume;
			_soundVolume.value = SoundDispatcher.Instance.SoundsVolume;
			_fullscreenToggle.isOn = Screen.fullScreen;

			_musicVolume.onValueChanged.AddListener(OnMusciVolumeChanged);
			_soundVolume.onValueChanged.AddListener(OnSoundVolumeChanged);
			_fullscreenToggle.onValueChanged.AddListener(OnFullscreenChanged);
		}

		private void OnFullscreenChanged(bool val)
		{
			// Reads the toggle itself rather than the passed value, which holds the same state
			// when the toggle raises the event.
			Screen.fullScreen = _fullscreenToggle.isOn;
		}

		private void OnMusciVolumeChanged(float vol)
		{
			SoundDispatcher.Instance.MusicVolume = vol;
		}

		private void OnSoundVolumeChanged(float vol)
		{
			SoundDispatcher.Instance.SoundsVolume = vol;
		}
	}
}
