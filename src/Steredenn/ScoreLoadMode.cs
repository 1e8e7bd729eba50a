namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Which page of a leaderboard a score table opens on.
    /// </summary>
    public enum ScoreLoadMode
    {
        TopScores,
        FromPlayer
    }
}
