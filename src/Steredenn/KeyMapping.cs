namespace Fenrirex.Steredenn
{
    /// <summary>
    /// A rebindable keyboard action. The values follow the rows of the mapping page (row 1 is MoveUp),
    /// row 0 (gamepad) having none.
    /// </summary>
    public enum KeyMapping
    {
        None,
        MoveUp,
        MoveDown,
        MoveLeft,
        MoveRight,
        Shoot,
        Pick,
        Swap,
        Pause
    }
}
