using System;
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// The soup colour an item gives when it goes into the boiler without a recipe.
    /// </summary>
    [Serializable]
    public class BoileritemColor
    {
        public ItemInteractive Item;
        public Color Color;
    }
}
