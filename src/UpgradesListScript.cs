using System;
using System.Collections.Generic;
using Fenrirex.Steredenn;
using UnityEngine;

/// <summary>
/// The upgrades owned in the current run, with their cumulated effects.
/// </summary>
public class UpgradesListScript : MonoBehaviour
{
    public static UpgradesListScript instance;

    public List<Upgrade> upgrades = new List<Upgrade>();

    public static bool HasUpgrade(UpgradeType type)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Sum of the values of the owned upgrades of that type. Every caller passes false or nothing.
    /// </summary>
    public static float GetCumulatedValue(UpgradeType type, bool flag = false)
    {
        throw new NotImplementedException();
    }

    public static float GetWeaponDropRateBonusForClass(WeaponClass weaponClass)
    {
        throw new NotImplementedException();
    }

    public static float GetBotsHPBonus()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Extra ammo as a fraction of the bots' base ammo.
    /// </summary>
    public static float GetBotsAmmoBonus()
    {
        throw new NotImplementedException();
    }
}
