namespace Fenrirex.Steredenn
{
    /// <summary>
    /// The value a challenge condition tracks.
    /// </summary>
    public enum ChallengeEndConditionType
    {
        RemainingHP,
        Time,
        Score,
        EnemiesKilled,
        EnemiesMissed,
        Shots
    }
}
