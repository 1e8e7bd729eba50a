namespace Fenrirex.Steredenn
{
    /// <summary>
    /// How a CombatPhaseChange decides to switch phase.
    /// </summary>
    public enum CombatPhaseChangeMode
    {
        /// <summary>
        /// After the change's duration.
        /// </summary>
        Time,

        /// <summary>
        /// After the change's duration, with its changeProbability (checked again every duration).
        /// </summary>
        Random,

        /// <summary>
        /// When a killed part leaves no live mandatory part among the phase's active parts.
        /// </summary>
        PartsKilled
    }
}
