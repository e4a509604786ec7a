namespace Shared.Input
{
    /// <summary>
    /// The device an input event comes from. The four pads come first, so that their values are
    /// those of PlayerIndex; the keyboard and the mouse of a computer are one input type.
    /// </summary>
    public enum InputType
    {
        Gamepad1 = 0,
        Gamepad2 = 1,
        Gamepad3 = 2,
        Gamepad4 = 3,
        Keyboard = 4,
        Touch = 5,
        None = 6
    }
}
