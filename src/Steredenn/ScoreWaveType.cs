namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Objective of the current wave, as scored and shown on the HUD. KillAll is the default.
    /// </summary>
    public enum ScoreWaveType
    {
        KillAll,
        Boss,
        Labyrinth
    }
}
