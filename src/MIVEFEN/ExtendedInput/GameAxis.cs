namespace MIVEFEN.ExtendedInput
{
    /// <summary>
    /// Logical axes, read from the input axes of the same name.
    /// </summary>
    public enum GameAxis
    {
        Horizontal,
        Vertical
    }
}
