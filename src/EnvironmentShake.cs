/*
 * When enabled, gives each listed Rigidbody2D a velocity with a random horizontal part between
 * shakeX_from and shakeX_to and a fixed upward part shakeY. It then deactivates itself, so
 * enabling it again repeats the shake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo
{
    public class EnvironmentShake : MonoBehaviour
    {
        [SerializeField]
        private List<Rigidbody2D> _shakedObjects;

        [SerializeField]
        private float shakeX_from = -3.0f;

        [SerializeField]
        private float shakeX_to = 3.0f;

        [SerializeField]
        private float shakeY = 3.5f;

        void OnEnable()
        {
            Shake();
        }

        void Shake()
        {
            foreach (var shakeObj in _shakedObjects)
            {
                shakeObj.velocity = new Vector2(Random.Range(shakeX_from, shakeX_to), shakeY);
            }

            gameObject.SetActive(false);
        }
    }
}
