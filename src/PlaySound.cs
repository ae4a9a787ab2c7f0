namespace LostInBardo
{
    using UnityEngine;

    /// <summary>
    /// Daje mozliwosc dzwiekowego sygnalizowania pewnych akcji w poziomie. Daje wybor odtworzenia dzwieku po zdarzeniu lub manualnie.
    /// </summary>
    public class PlaySound : MonoBehaviour
    {
        [SerializeField]
        private string _soundName;

        [SerializeField]
        private PlayWhen _playWhen;

        public void Play()
        {
            SoundDispatcher.Instance.PlaySound(_soundName);
        }

        private void OnEnable()
        {
            if (_playWhen == PlayWhen.OnEnable)
            { 
                Play();
            }
        }

        private void OnMouseDown()
        {
            if (_playWhen == PlayWhen.OnClick)
            {
                Play();
            }
        }

        /// <summary>
        /// Manual means the sound plays only when Play is called from outside.
        /// </summary>
        private enum PlayWhen
        {
            Manual,
            OnEnable,
            OnClick
        }
    }
}
