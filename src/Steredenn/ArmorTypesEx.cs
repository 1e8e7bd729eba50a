namespace Fenrirex.Steredenn
{
    public static class ArmorTypesEx
    {
        /// <summary>
        /// Factor applied to damage of the given type against the given armour: 1 leaves it
        /// unchanged, below 1 resists, above 1 is a weakness. No armour type is named yet, so every
        /// pair is neutral.
        /// </summary>
        public static float GetDamageMultiplier(this ArmorTypes armor, DamageTypes damage)
        {
            return 1f;
        }
    }
}
