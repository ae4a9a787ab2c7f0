using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// A StateItem that speaks: the colour of its phrases and where they show, relative to it.
    /// </summary>
    public class StateItemTalking : StateItem
    {
        public virtual Color TextColor
        {
            get { return Color.white; }
        }

        public virtual Vector2 Offset
        {
            get { return Vector2.zero; }
        }
    }
}
