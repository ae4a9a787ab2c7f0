namespace LostInBardo
{
    /// <summary>
    /// How a conditional state compares a story variable (left) with its value (right).
    /// </summary>
    public enum ConditionType
    {
        Equal,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual
    }
}
