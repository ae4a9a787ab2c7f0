/*
 * Empty component marked to run in edit mode, with no behaviour.
 */
using UnityEngine;

namespace LostInBardo
{
    [ExecuteInEditMode]
    public class LockTransform : MonoBehaviour
    {

    }
}
