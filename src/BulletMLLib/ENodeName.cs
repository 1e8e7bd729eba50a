namespace BulletMLLib
{
    /// <summary>
    /// Kind of a BulletML node, named as the XML element.
    /// </summary>
    public enum ENodeName
    {
        accel
    }
}
