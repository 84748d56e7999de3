namespace MIVEFEN.ExtendedInput.Extensions.Printables
{
    /// <summary>
    /// Layout of a printed collection: on one line, or one item a line.
    /// </summary>
    public enum PrintDir
    {
        Horizontal,
        Vertical
    }
}
