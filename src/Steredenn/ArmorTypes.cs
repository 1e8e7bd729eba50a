namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Armour of a HealthScript. The game's code names no armour type, so every HealthScript keeps
    /// the default value, which ArmorTypesEx treats as neutral.
    /// </summary>
    public enum ArmorTypes
    {
    }
}
