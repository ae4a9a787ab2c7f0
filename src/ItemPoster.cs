/*
 * Makes an interactive item open its Poster in the interface when examined or used, unless it is
 * flagged as takeable, in which case the base item behaviour runs instead.
 */
using UnityEngine;

namespace LostInBardo
{
    public class ItemPoster : ItemInteractive
    {
        [SerializeField]
        private GameObject Poster;

        public void ShowPoster(ItemInteractive inHandItem = null)
        {
            // Holding another item blocks the poster.
            if (inHandItem != null)
            {
                return;
            }

            InterfaceManager.Instance.TogglePoster(true, Poster);
        }
         
        public override void Examine()
        {
            if (Item_Interactive_Take)
            {
                base.Examine();
            }
            else
            {
                ShowPoster();    
            }            
        }

        public override void Interact(ItemInteractive inHandItem)
        {
            if (Item_Interactive_Take)
            {
                base.Interact(inHandItem);
            }
            else
            {
                // ShowPoster is called without the held item, so the poster opens even with an
                // item in hand.
                ShowPoster();    
            }
        }

        public override bool CanExamine()
        {
            return true;
        }
    }
}
