using System;

namespace LostInBardo
{
    /// <summary>
    /// The two items an item is crafted from, in either order.
    /// </summary>
    [Serializable]
    public class RecieptParents
    {
        public ItemInteractive Mother;
        public ItemInteractive Father;
    }
}
