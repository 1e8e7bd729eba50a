namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Look of the weapon mounted on the player's ship (sprite and file name in WeaponChassisEx).
    /// </summary>
    public enum WeaponChassis
    {
        Bullets,
        Energy,
        Heavy,
        Booster,
        Bots,
        Driller,
        Shock,
        Shield,
        Warp
    }
}
