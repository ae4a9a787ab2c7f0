using System;
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// Passes its object's 2D trigger messages on as events, so another object can react to them.
    /// </summary>
    public class TriggerNotifier : MonoBehaviour
    {
        public event Action<Collider2D> TriggerEnter;
        public event Action<Collider2D> TriggerExit;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (TriggerEnter != null)
            {
                TriggerEnter(other);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (TriggerExit != null)
            {
                TriggerExit(other);
            }
        }
    }
}
