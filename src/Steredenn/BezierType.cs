namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Curve a PatternPoint uses to reach its position.
    /// </summary>
    public enum BezierType
    {
        None
    }
}
