/*
 * Empty component that only marks the GameObjects it is attached to.
 */
using UnityEngine;

namespace LostInBardo
{
    public class DebugObject : MonoBehaviour
    {
    }
}
