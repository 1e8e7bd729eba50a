/// <summary>
/// Upgrade category, which sets the upgrade's colour (UpgradeClassEx).
/// </summary>
public enum UpgradeClass
{
    Offense,
    Defense,
    Tech,
    Score,
    Weapon
}
