/// <summary>
/// Every weapon. The values are stored as ints in saves and leaderboard details, and 0 (None) is
/// what an unset or missing weapon reads back as. Listed in WeaponEnumEx.GetOrder's family order.
/// </summary>
public enum WeaponEnum
{
    None = 0,
    SMG,
    AssaultRifle,
    Uzi,
    MachineGun,
    HeavyGun,
    Shotgun,
    Multiplex,
    PiercingGun,
    BigGun,
    Laser,
    Ultralaser,
    Lightsaber,
    PlasmaGun,
    Boomerang,
    Shockwave,
    Deathray,
    RocketLauncher,
    MultiMissile,
    MissileLauncher,
    Lasso,
    Flamethrower,
    Mines,
    Charge,
    BayGun,
    Jaw,
    Saw,
    Driller,
    Sword,
    BotsSMG,
    BotsLasso,
    BotsFlames,
    BotsRockets,
    BotsShield,
    Shield,
    Empty,
    Cache
}
