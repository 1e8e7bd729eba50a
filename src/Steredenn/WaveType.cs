namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Kind of wave. Cosmetic waves and random events are left out of the wave score.
    /// </summary>
    public enum WaveType
    {
        Boss,
        Cosmetic,
        RandomEvent
    }
}
