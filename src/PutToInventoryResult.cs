/*
 * Three results a put into the inventory can report.
 */
namespace LostInBardo
{
    public enum PutToInventoryResult
    {
        Success,
        ItemMax,
        InventoryFull
    }
}
