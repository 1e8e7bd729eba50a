namespace Equationator
{
    /// <summary>
    /// Priority of a node in the order of operations.
    /// </summary>
    public enum PemdasValue
    {
        Value,
        Multiplication,
        Addition
    }
}
