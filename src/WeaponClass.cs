/// <summary>
/// Weapon family. None (0) is the class of upgrades that touch no weapon; stored as an int in
/// unlock saves.
/// </summary>
public enum WeaponClass
{
    None = 0,
    Empty,
    Bullets,
    Energy,
    Heavy,
    Contact,
    Bots,
    Shield
}
