/*
 * Removes its own GameObject immediately as soon as it wakes.
 */
using UnityEngine;

namespace LostInBardo
{
    public class EditorOnly : MonoBehaviour
    {
        void Awake()
        {
            DestroyImmediate(gameObject);
        }
    }
}
