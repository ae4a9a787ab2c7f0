/*
 * Moves the object to the cursor's world position while it is being dragged, pinned to z=0.
 */
using UnityEngine;

namespace LostInBardo
{
    public class DragableItem : MonoBehaviour
    {
        private void OnMouseDrag()
        {
            var newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            gameObject.transform.position = new Vector3(newPos.x, newPos.y, 0.0f);
        }
    }
}
