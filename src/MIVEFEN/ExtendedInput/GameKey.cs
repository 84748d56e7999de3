namespace MIVEFEN.ExtendedInput
{
    /// <summary>
    /// Logical buttons; each is bound to one or more key codes in GameInput.
    /// </summary>
    public enum GameKey
    {
        Accept,
        Back,
        MenuLeft,
        MenuRight
    }
}
