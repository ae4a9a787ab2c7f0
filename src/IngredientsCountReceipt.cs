/*
 * Recipe rule that accepts a number of items within a range, and can also require that every item
 * is one given item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LostInBardo {
    [System.Serializable]
    public class IngredientsCountReceipt : BoilerReceipt {
        [SerializeField] public ItemInteractive SameItem;
        [SerializeField] public int CountFrom;
        [SerializeField] public int CountTo;

        public override bool CanCook(List<ItemInteractive> items) {
            if (items.Count >= CountFrom) {
                // A CountTo of 0 means there is no upper limit. For example, CountFrom 2 with
                // CountTo 0 accepts two or more items.
                if (CountTo == 0 || items.Count <= CountTo) {
                    // When SameItem is set, every item must be that same object; when it is not
                    // set, any items pass.
                    if (SameItem != null) {
                        foreach (var item in items) {
                            if (item != SameItem) {
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public override void EditorDraw() {

        }
    }
}
