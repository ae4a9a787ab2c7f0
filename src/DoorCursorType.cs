namespace LostInBardo
{
    /// <summary>
    /// The cursor a door shows. Nothing reads it, so it has no values.
    /// </summary>
    public enum DoorCursorType
    {
    }
}
