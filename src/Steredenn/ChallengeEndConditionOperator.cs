namespace Fenrirex.Steredenn
{
    /// <summary>
    /// How a challenge condition compares the tracked value with its target.
    /// </summary>
    public enum ChallengeEndConditionOperator
    {
        Equal,
        Different,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual
    }
}
