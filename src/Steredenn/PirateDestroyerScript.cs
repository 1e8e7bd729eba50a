namespace Fenrirex.Steredenn
{
    /// <summary>
    /// The destroyer launched by the carrier boss.
    /// </summary>
    public class PirateDestroyerScript : EnemyScript
    {
    }
}
