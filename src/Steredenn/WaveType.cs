namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Kind of wave. Cosmetic waves and random events are left out of the wave score. KillAll comes
    /// first, so a wave left unset is a plain one.
    /// </summary>
    public enum WaveType
    {
        KillAll,
        Labyrinth,
        Boss,
        Cosmetic,
        RandomEvent
    }
}
