/*
 * Recipe rule that requires the items to match the ingredient list exactly, duplicates included,
 * in any order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LostInBardo
{
    [System.Serializable]
    public class StandardReceipt : BoilerReceipt
    {
        private GUIContent xIcon;
        private GUIContent plusIcon;

        [SerializeField]
        public List<ItemInteractive> Ingridients = new List<ItemInteractive>();

        public override bool CanCook(List<ItemInteractive> items)
        {
            if (Ingridients.Count != items.Count)
                return false;

            var result = true;

            // Works on a copy, so removals leave the caller's list intact. Removing each
            // ingredient once it is matched makes duplicates count; for example, ingredients A, A
            // reject the items A, B.
            var listCopy = new List<ItemInteractive>(items);

            foreach (var ingridient in Ingridients)
            {
                if (!listCopy.Contains(ingridient))
                {
                    result = false;
                    break;
                }
                listCopy.Remove(ingridient);
            }

            return result;
        }

        public override void EditorDraw()
        {
            
        }
    }
}
