namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Which way an enemy prefab faces.
    /// </summary>
    public enum ShipOrientation
    {
        Left
    }
}
