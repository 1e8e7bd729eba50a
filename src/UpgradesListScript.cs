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

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// False when the scene has no upgrade list.
    /// </summary>
    public static bool HasUpgrade(UpgradeType type)
    {
        return instance != null && instance.upgrades.Exists(u => u.type == type);
    }

    /// <summary>
    /// Sum of the values of the owned upgrades of that type, or of their second values with
    /// useSecondValue.
    /// </summary>
    public static float GetCumulatedValue(UpgradeType type, bool useSecondValue = false)
    {
        float total = 0f;
        if (instance != null)
        {
            foreach (Upgrade upgrade in instance.upgrades)
            {
                if (upgrade.type == type)
                {
                    total += useSecondValue ? upgrade.value2 : upgrade.value;
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Sum of the values of the owned drop-rate upgrades of that weapon class.
    /// </summary>
    public static float GetWeaponDropRateBonusForClass(WeaponClass weaponClass)
    {
        switch (weaponClass)
        {
            case WeaponClass.Bullets: return GetCumulatedValue(UpgradeType.DropRateBulletsBonus);
            case WeaponClass.Energy: return GetCumulatedValue(UpgradeType.DropRateEnergyBonus);
            case WeaponClass.Heavy: return GetCumulatedValue(UpgradeType.DropRateHeavyBonus);
            case WeaponClass.Contact: return GetCumulatedValue(UpgradeType.DropRateContactBonus);
            case WeaponClass.Bots: return GetCumulatedValue(UpgradeType.DropRateBotsBonus);
            default: return 0f;
        }
    }

    public static float GetBotsHPBonus()
    {
        return GetCumulatedValue(UpgradeType.WeaponBotsBonus);
    }

    /// <summary>
    /// Extra ammo as a fraction of the bots' base ammo.
    /// </summary>
    public static float GetBotsAmmoBonus()
    {
        return GetCumulatedValue(UpgradeType.WeaponBotsBonus, true);
    }
}
