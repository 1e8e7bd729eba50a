namespace Fenrirex.Steredenn
{
    /// <summary>
    /// How a CombatPhaseChange decides to switch phase. No mode is named by the game's code.
    /// </summary>
    public enum CombatPhaseChangeMode
    {
    }
}
