namespace BulletMLLib
{
    /// <summary>
    /// A value supplied by the game, such as the difficulty read by the "rank" function.
    /// </summary>
    public delegate float FloatDelegate();
}
