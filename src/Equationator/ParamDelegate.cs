namespace Equationator
{
    /// <summary>
    /// Supplies the value of a numbered parameter ($1, $2...) while an equation is solved.
    /// </summary>
    public delegate float ParamDelegate(int index);
}
