/*
 * Activates ObjToActivate through a parameterless public method that animation events can call.
 */
using UnityEngine;

namespace LostInBardo
{
    public class MakeActiveFromAnimation : MonoBehaviour
    {
        public GameObject ObjToActivate;

        public void MakeActive()
        {
            ObjToActivate.SetActive(true);
        }
    }
}
