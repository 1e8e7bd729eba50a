namespace BulletMLLib
{
    /// <summary>
    /// Kind of a BulletML node, named as the XML element.
    /// </summary>
    public enum ENodeName
    {
        bulletml,
        bullet,
        action,
        fire,
        changeDirection,
        changeSpeed,
        accel,
        wait,
        vanish,
        repeat,
        direction,
        speed,
        horizontal,
        vertical,
        term,
        times,
        param,
        bulletRef,
        actionRef,
        fireRef,
        trigger
    }
}
