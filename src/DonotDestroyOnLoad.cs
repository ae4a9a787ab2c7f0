/*
 * Keeps this game object alive across scene loads, starting from its first Start.
 */
using UnityEngine;

namespace LostInBardo
{
    public class DonotDestroyOnLoad : MonoBehaviour
    {
        private void Start()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
