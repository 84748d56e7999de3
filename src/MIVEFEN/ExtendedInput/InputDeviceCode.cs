using System;

namespace MIVEFEN.ExtendedInput
{
    /// <summary>
    /// Devices a key press may come from. None asks for no particular device: any one counts.
    /// </summary>
    [Flags]
    public enum InputDeviceCode
    {
        None = 0,
        Keyboard = 1,
        Joystick = 2
    }
}
