/*
 * An item that opens a book view while it is not takeable. Examining and clicking both open the
 * book, but clicking does so only with an empty hand. Once the item is takeable it behaves as a
 * normal interactive item, and it always reports that it can be examined.
 */
using UnityEngine;

namespace LostInBardo
{
    public class ItemBook : ItemInteractive
    {
        [SerializeField]
        private GameObject Book;

        public void ShowBook(ItemInteractive inHandItem = null)
        {
            if (inHandItem != null)
            {
                return;
            }

            InterfaceManager.Instance.ToggleBook(true, Book);
        }

        public override void Examine()
        {
            if (!Item_Interactive_Take)
            {
                ShowBook();
            }
            else
            {
                base.Examine();
            }
        }

        public override void Interact(ItemInteractive inHandItem)
        {
            if (!Item_Interactive_Take)
            {
                ShowBook(inHandItem);
            }
            else
            {
                base.Interact(inHandItem);
            }
        }

        public override bool CanExamine()
        {
            return true;
        }
    }
}
