namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Left or right in a paged menu.
    /// </summary>
    public enum UIHorizontalDirection
    {
        Left,
        Right
    }
}
