/*
 * Recipe rule that accepts exactly Count items, all with the same Item_Id as the first item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo {
    [System.Serializable]
    public class IngredientsSameReceipt : BoilerReceipt {
        [SerializeField] public int Count;

        public override bool CanCook(List<ItemInteractive> items) {
            if (items.Count == Count) {
                bool isEqual = true;
                foreach (ItemInteractive item in items) {
                    // Each item, the first included, is compared with items[0]. With Count 0, an
                    // empty list passes because the loop never runs.
                    isEqual &= (item.Item_Id == items[0].Item_Id);
                }
                return isEqual;
            }
            return false;
        }

        public override void EditorDraw() {

        }
    }
}
