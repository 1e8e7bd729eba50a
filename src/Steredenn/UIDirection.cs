namespace Fenrirex.Steredenn
{
    /// <summary>
    /// A direction of menu navigation.
    /// </summary>
    public enum UIDirection
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
