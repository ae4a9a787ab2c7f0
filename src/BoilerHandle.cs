/*
 * Resets the boiler when used, ignoring the item in hand: it plays a sound, shakes the pot, clears
 * its contents and colour, and shows the next ClearBoiler phrase from this object's string box.
 */
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// Handle to reset boiler
    /// </summary>
    public class BoilerHandle : ItemInteractive
    {
        [SerializeField]
        private Boiler _boiler;

        private BoxWithStrings _stringBox;

        private void Awake()
        {
            _stringBox = GetComponent<BoxWithStrings>();
        }

        public override void Interact(ItemInteractive item)
        {
            SoundDispatcher.Instance.PlaySound("Kitchen_BoilerReset");      
            _boiler.ShakeBoiler();
            _boiler.ClearBoiler();
            TextBubbleManager.Instance.ShowMainCharacterPhrase(_stringBox.GetNextString("ClearBoiler"), 1f);
        }
    }
}
