namespace Equationator
{
    /// <summary>
    /// Kind of a token read from an equation's text.
    /// </summary>
    public enum TokenType
    {
        Number,
        Param,
        Function,
        Operator,
        OpenParen,
        CloseParen
    }
}
