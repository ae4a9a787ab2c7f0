/*
 * When the item cannot be taken, both Examine and Interact open the feedback panel through
 * InterfaceManager; takeable items keep the base behaviour.
 */
namespace LostInBardo
{
    public class FeedbackItem : ItemInteractive
    {
        public void ShowPoster(ItemInteractive inHandItem = null)
        {
            // A held item blocks the panel, but both callers here pass none.
            if (inHandItem != null) return;

            InterfaceManager.Instance.ToggleFeedback(true);
        }

        public override void Examine()
        {
            if (!Item_Interactive_Take)
            {
                ShowPoster();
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
                ShowPoster();
            }
            else
            {
                base.Interact(inHandItem);
            }
        }
    }
}
