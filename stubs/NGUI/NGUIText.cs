// Stand-in for NGUI: NGUIText (text settings; only the symbol style enum is used).
public static class NGUIText
{
    public enum SymbolStyle
    {
        None,
        Normal,
        Colored
    }
}
