/// <summary>
/// Every upgrade, grouped by class as in Upgrade.GetUpgradeClass. Numbering starts at 1: leaderboard
/// details treat 0 and -1 as no upgrade, while the all-upgrades achievement counts every named value.
/// </summary>
public enum UpgradeType
{
    DamageBonus = 1,
    ReloadTimeBonus,
    ShieldBreaker,
    ContactShock,
    HealthBonus,
    Counterback,
    InvincibilityContact,
    InvincibilityLaser,
    SwapConstraint,
    CargoBonus,
    OneShotPerPressConstraint,
    MiniShield,
    ScoreBonus,
    ScoreComboBonus,
    ScoreComboLossBonus,
    AllowOneMiss,
    WeaponBotsBonus,
    WeaponContactBonus,
    WeaponEnergyBonus,
    WeaponHeavyBonus,
    WeaponBulletBonus,
    DropRateContactBonus,
    DropRateHeavyBonus,
    DropRateEnergyBonus,
    DropRateBulletsBonus,
    DropRateBotsBonus,
    WeaponShieldBonus
}
