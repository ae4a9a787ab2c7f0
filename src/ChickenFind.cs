/*
 * Enables this object's AudioSource only when an object named "Kurito" exists at Start.
 */
using UnityEngine;

namespace LostInBardo
{
    public class ChickenFind : MonoBehaviour
    {
        private GameObject chicken;
        private AudioSource audioSource;

        void Start()
        {
            audioSource = GetComponent<AudioSource>();
            chicken = GameObject.Find("Kurito");

            audioSource.enabled = chicken != null;
        }
    }
}
