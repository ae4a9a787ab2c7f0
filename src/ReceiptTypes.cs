namespace LostInBardo
{
    /// <summary>
    /// The kind of a boiler recipe, one value for each recipe class.
    /// </summary>
    public enum ReceiptTypes
    {
        Standard,
        IngredientsSame,
        IngredientsCount
    }
}
