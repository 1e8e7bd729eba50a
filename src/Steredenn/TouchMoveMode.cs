namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Touch steering scheme chosen in the settings.
    /// </summary>
    public enum TouchMoveMode
    {
        VirtualJoystick,
        SmartJoystick,
        StickToFinger
    }
}
