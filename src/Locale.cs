namespace LostInBardo
{
    /// <summary>
    /// Game languages. The order matters: a localisation line holds each locale's text in column
    /// (int)locale + 1.
    /// </summary>
    public enum Locale
    {
        En,
        Ru
    }
}
