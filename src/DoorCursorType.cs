namespace LostInBardo
{
    /// <summary>
    /// The cursor a door shows, by the direction it leads.
    /// </summary>
    public enum DoorCursorType
    {
        None,
        Left,
        Right,
        Up,
        Down
    }
}
