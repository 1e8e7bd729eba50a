namespace Equationator
{
    /// <summary>
    /// Kind of a token read from an equation's text. No kind is named by the game's code.
    /// </summary>
    public enum TokenType
    {
    }
}
