namespace LostInBardo
{
    /// <summary>
    /// One saved inventory cell. Cell is the 0-based index, unlike InventoryCell.CellNumber.
    /// </summary>
    public class InventoryCellData
    {
        public int Cell;
        public string Item;
        public int Count;
    }
}
