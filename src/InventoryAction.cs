/*
 * Lists three inventory actions: show, hide and clear.
 */
namespace LostInBardo
{
    public enum InventoryAction
    {
        Show,
        Hide,
        Clear
    }
}
