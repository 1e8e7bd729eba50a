namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Where a challenge comes from, and so which menu the player returns to.
    /// </summary>
    public enum ChallengeType
    {
        Challenge,
        Arena,
        Debug
    }
}
