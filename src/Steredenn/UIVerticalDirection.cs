namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Up or down in a menu list.
    /// </summary>
    public enum UIVerticalDirection
    {
        Top,
        Bottom
    }
}
