namespace BulletMLLib
{
    /// <summary>
    /// The type attribute of a BulletML node: the orientation of a bulletml document, or how a direction,
    /// speed, horizontal or vertical value counts.
    /// </summary>
    public enum ENodeType
    {
        none,
        vertical,
        horizontal,
        aim,
        absolute,
        relative,
        sequence
    }
}
