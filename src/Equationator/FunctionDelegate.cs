namespace Equationator
{
    /// <summary>
    /// A function that an equation's text can call by name, without arguments.
    /// </summary>
    public delegate float FunctionDelegate();
}
