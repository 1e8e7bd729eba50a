/*
 * Represents one upgrade the player can take and applies its effects in the running game. The
 * constructor takes a type, a strength and an optional second value, then derives the category,
 * display name, stack limit and weapon class from the type through the static lookup tables
 * further down. ApplyUpgrade is the entry point when the upgrade is granted. It passes the weapon
 * part to every weapon it can reach, changes player, score or supply state for the few types
 * handled there, and ends by handing the type to the player. ApplyToWeapon keeps a per-instance
 * record so that each weapon gets the weapon part at most once, no matter how many times it is
 * called for that weapon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Fenrirex.Steredenn {
    /// <summary>
    /// Serializable lets the public fields be stored with their owner; upgradedWeapons is marked
    /// NonSerialized, so it is absent after loading and is rebuilt on first use.
    /// </summary>
    [Serializable]
    public class Upgrade {
        /// <summary>
        /// Fill overwrites upgradeClass, displayName and maxCount whenever the public constructor
        /// runs, so values set on them by hand do not survive construction.
        /// </summary>
        [Header("Upgrade")]
        public UpgradeType      type;           // la mise à jour en question
        /// <summary>
        /// Derived from type by GetUpgradeClass, which puts any type missing from its table under
        /// Weapon.
        /// </summary>
        public UpgradeClass     upgradeClass;
        /// <summary>
        /// Built from this instance's value and value2 at construction, so it shows the actual
        /// numbers rather than the defaults that GetDisplayName(type) would use.
        /// </summary>
        public string           displayName;
        /// <summary>
        /// The stack limit from GetMaxCount; it is 0 for any type missing from that table.
        /// </summary>
        public int              maxCount;

        /// <summary>
        /// value and value2 are the strengths the caller chooses; weaponClass sits under the same
        /// header but is derived from type.
        /// </summary>
        [Header("Options")]
        public float            value;          // facteur d'efficacité. > 1 = bonus. < 0 malus
        /// <summary>
        /// In this class only the drop-rate types read it for an effect, as their per-weapon damage
        /// amount; it also goes into the display name.
        /// </summary>
        public float            value2;         // deuxième valeur pertinente dans certains cas
        /// <summary>
        /// Set by Fill and not taken from callers; the drop-rate types compare it with each
        /// weapon's class and use it to pick which supply history to reset.
        /// </summary>
        public WeaponClass      weaponClass;    // en cas d'upgrades sur les armes : Energie ? etc.

        /// <summary>
        /// Leaves every field at its default and skips Fill, so nothing is derived from type on
        /// this path.
        /// </summary>
        protected Upgrade() {
            
        }

        /// <summary>
        /// -9999 marks "no second value given". value is stored exactly as passed and is never
        /// replaced by GetDefaultValue. Example: new Upgrade(UpgradeType.DropRateHeavyBonus, 0.5f)
        /// keeps the marker, so value2 becomes 0.15; Fill then sets weaponClass to Heavy, maxCount
        /// to 1 and upgradeClass to Weapon.
        /// </summary>
        public Upgrade( UpgradeType type, float value, float secondValue = -9999 ) {
            this.type       = type;
            this.value      = value;

            // An exact float comparison against the same literal as the parameter default, so an
            // explicit -9999 is also treated as missing and replaced.
            if( secondValue == -9999 ) {
                value2 = GetDefaultSecondValue(type);
            }
            else {
                value2 = secondValue;
            }

            // Fill has to run after value2 is settled, because the display name is built from both
            // values.
            Fill();
        }

        /// <summary>
        /// Every derived field depends on type, and displayName also depends on both values, so
        /// changing any of them afterwards leaves these fields stale until Fill runs again.
        /// </summary>
        void Fill() {
            upgradeClass    = GetUpgradeClass(type);
            displayName     = GetDisplayName(type, value, value2);
            maxCount        = GetMaxCount(type);
            weaponClass     = GetWeaponClass(type);
        }

        #region Applying upgrades
        /// <summary>
        /// Calling this a second time repeats the effects that are not tied to weapons, such as the
        /// HealthBonus increase and the score bonus. Weapons already recorded by ApplyToWeapon are
        /// skipped.
        /// </summary>
        public virtual void ApplyUpgrade() {
            // Only the first player is read or changed here.
            PlayerScript      player = PlayerManagerScript.Player1;
            // The weapons found and the ship's two slots, active or not, get the weapon part now.
            // A weapon the ship creates later gets it through ApplyToWeapon.
            List<WeaponScript> weapons = new List<WeaponScript>(MonoBehaviour.FindObjectsOfType<WeaponScript>());
            // The ship's slots may already be in the found list, or may be null. ApplyToWeapon
            // returns early for both cases, so adding the slots without a check does not apply
            // anything twice.
            weapons.Add( player.Weapon1 );
            weapons.Add( player.Weapon2 );
            foreach( WeaponScript weapon in weapons )
                ApplyToWeapon( weapon );
            // Both are looked up once before the switch, whatever the type. Either may be null
            // when no such object is in the scene; the supply cases check for this.
            ScoreScript       score = UnityEngine.Object.FindObjectOfType<ScoreScript>();
            BonusDropScript   supply = UnityEngine.Object.FindObjectOfType<BonusDropScript>();

            // Only HealthBonus, CargoBonus, ScoreBonus and the drop-rate types change state in
            // this switch. Every other listed case is empty, because its effect is read elsewhere
            // or applied per weapon.
            switch( type ) {
                case UpgradeType.DamageBonus:               // + 10% dégats (global)
                case UpgradeType.ReloadTimeBonus:           // -10% cooldown (global)
                    // weapon part only, in ApplyToWeapon
                    break; 

                case UpgradeType.ShieldBreaker:                 // +1 damage contre les boucliers uniquement
                    // no code reads it
                    break;

                case UpgradeType.HealthBonus:                   // + 20% PV max
                    // Current and starting health both rise by value. With the default of 2, a
                    // player at 3 of 3 ends at 5 of 5.
                    player.Health.hp += this.value;
                    player.Health.StartHP += value;

                    // ui
                    var w = UnityEngine.Object.FindObjectOfType<HealthWidget>();

                    // The widget is optional. Without one, the health values still change, but the
                    // shown total is not refreshed.
                    if( w != null )
                        w.RefreshTotal();

                    break;

                case UpgradeType.Counterback:
                    // handled in MinishieldScript and PlayerScript.Backfire()
                    break;

                case UpgradeType.InvincibilityLaser:
                    // handled in HealthScript.Damage() and LaserInvincibilityScript
                    break;

                case UpgradeType.InvincibilityContact:
                    // handled in DamageOnCollisionScript.GetDamages()
                    break;

                case UpgradeType.ContactShock:
                    // handled in DamageOnCollisionWithUpgradeScript.RequestShockwave()
                    break;

                case UpgradeType.MiniShield:
                    // handled in PlayerScript.ApplyUpgradeSpecials() and MinishieldScript
                    break;

                case UpgradeType.SwapConstraint:
                    // no code reads it
                    break;

                case UpgradeType.CargoBonus:
                    // Clears the whole supply history when a supply object exists; this case does
                    // not read value.
                    if( supply != null )
                        supply.ResetHistory();
                    break;

                case UpgradeType.OneShotPerPressConstraint:
                    // templated by PlayerScript.ApplyUpgradeSpecials()
                    break;

                case UpgradeType.ScoreBonus:
                    // The amount is added, so score upgrades stack. Two upgrades at 0.2 raise
                    // UpgradeScoreBonus by 0.4 over what it held before.
                    score.UpgradeScoreBonus += value;
                    break;

                case UpgradeType.ScoreComboBonus:
                    // handled in ScoreScript.CommitScore
                    break;

                case UpgradeType.ScoreComboLossBonus:
                    // handled in ScoreScript.LoseCombo
                    break;

                case UpgradeType.AllowOneMiss:
                    // handled in ScoreScript.CommitScore
                    break;

                case UpgradeType.WeaponBotsBonus:
                    // handled in BotsShot and BotsDamageOnCollisionScript
                    break;

                // The drop-rate types share one path. weaponClass picks which supply history is
                // reset, and value2 (0.15 by default) is the damage bonus, in ApplyToWeapon. value
                // itself is not read here.
                case UpgradeType.DropRateContactBonus:                  // +xx% d'apparition + degats pour Contact (supply)
                case UpgradeType.DropRateHeavyBonus:                    // +xx% d'apparition + degats pour Heavy (supply)
                case UpgradeType.DropRateEnergyBonus:                   // +xx% d'apparition + degats pour Energy (supply)
                case UpgradeType.DropRateBulletsBonus:                  // +xx% d'apparition + degats pour Ammo (supply)
                case UpgradeType.DropRateBotsBonus:                     // +xx% d'apparition + degats pour Bot (supply & weapons)
                    if( supply != null )
                        supply.ResetHistoryForType( weaponClass );
                    break;

                case UpgradeType.WeaponBulletBonus:
                case UpgradeType.WeaponEnergyBonus:
                case UpgradeType.WeaponContactBonus:
                case UpgradeType.WeaponHeavyBonus:
                case UpgradeType.WeaponShieldBonus:
                    // weapon part only, in ApplyToWeapon
                    break;
                    
            // Any UpgradeType value not named in the cases above lands here. The error is logged,
            // and the method still goes on to ApplyUpgradeSpecials.
            default:
                    Logger.LogError("UPGRADES - Unknow upgrade " + type + "!", "red");
                    break;
            }

            // Custom stuff handled here for the player. In other places, better to do it "upgrade" side.
            player.ApplyUpgradeSpecials( type );

        }

        /// <summary>
        /// The weapons that already got the weapon part of this upgrade.
        /// </summary>
        [NonSerialized]
        List<WeaponScript> upgradedWeapons;

        /// <summary>
        /// Gives the weapon the weapon part of this upgrade (damage, rate, class level), once.
        /// </summary>
        public void ApplyToWeapon( WeaponScript weapon ) {
            // The list is not serialized, so it is null on a newly deserialized instance and is
            // created on first use.
            if( upgradedWeapons == null )
                upgradedWeapons = new List<WeaponScript>();
            // A null weapon, or one already handled by this upgrade, leaves everything unchanged.
            // This check is what lets ApplyUpgrade add the ship's slots next to the found weapons.
            if( weapon == null || upgradedWeapons.Contains( weapon ) )
                return;
            // The weapon is recorded before the switch and for every type. It counts as handled
            // even when this type has no weapon effect or its class does not match, so a later
            // call for it does nothing.
            upgradedWeapons.Add( weapon );

            // Types without a case here, such as HealthBonus or ScoreBonus, give the weapon
            // nothing beyond the record above.
            switch( type ) {
                case UpgradeType.DamageBonus:               // + 10% dégats (global)
                    // value is passed to UpgradeDamages unchanged; the drop-rate cases below pass
                    // value2 to the same call instead.
                    weapon.UpgradeDamages( this.value );
                    break;

                case UpgradeType.ReloadTimeBonus:           // -10% cooldown (global)
                    weapon.UpgradeShootingRate( this.value );
                    break; 

                // The weapons of the upgrade's class only, like the per-class cases below.
                case UpgradeType.DropRateContactBonus:
                case UpgradeType.DropRateHeavyBonus:
                case UpgradeType.DropRateEnergyBonus:
                case UpgradeType.DropRateBulletsBonus:
                case UpgradeType.DropRateBotsBonus:
                    // weaponClass was set by Fill. For example, a DropRateEnergyBonus with default
                    // values gives 0.15 to Energy weapons and nothing to weapons of any other
                    // class.
                    if( weapon.weaponClass == weaponClass )
                        weapon.UpgradeDamages( value2 );
                    break;

                case UpgradeType.WeaponBulletBonus:     // +1 level for all Heavy weapons
                    if( weapon.weaponClass == WeaponClass.Heavy )
                        weapon.UpgradeClass();
                    break;

                case UpgradeType.WeaponEnergyBonus:     // +1 Energy level for all Energy weapons
                    if( weapon.weaponClass == WeaponClass.Energy )
                        weapon.UpgradeClass();
                    break;

                case UpgradeType.WeaponContactBonus:    // +1 Contact level + damages for all Contact weapons
                    // Contact weapons get two things: a damage increase by value (0.5 by default)
                    // and one class level.
                    if( weapon.weaponClass == WeaponClass.Contact ) {
                        weapon.UpgradeDamages( value );
                        weapon.UpgradeClass();
                    }
                    break;

                case UpgradeType.WeaponHeavyBonus:      // +1 Heavy level for all Heavy weapons
                    if( weapon.weaponClass == WeaponClass.Heavy )
                        weapon.UpgradeClass();
                    break;
                
                case UpgradeType.WeaponShieldBonus:           // +1 Shield level +20% cadence for all Shield weapons
                    // Shield weapons get one class level and then a shooting-rate change by value
                    // (0.2 by default).
                    if( weapon.weaponClass == WeaponClass.Shield ) {
                        weapon.UpgradeClass();
                        weapon.UpgradeShootingRate( this.value );
                    }
                    break;
            }
        }
        #endregion

        override public string ToString() {
            // value2 is left out, so two upgrades that differ only in their second value print the
            // same text.
            return type.ToString() + " " + value + " " + weaponClass;
        }
        
        #region Fill
        /// <summary>
        /// A type missing from the table falls through to the default and gets Weapon, the same
        /// result as the explicit weapon cases.
        /// </summary>
        static public UpgradeClass GetUpgradeClass( UpgradeType u ) {
            switch( u ) {
                case UpgradeType.DamageBonus:                   return UpgradeClass.Offense;
                case UpgradeType.ReloadTimeBonus:               return UpgradeClass.Offense;
                case UpgradeType.ShieldBreaker:                 return UpgradeClass.Offense;
                case UpgradeType.ContactShock:                  return UpgradeClass.Offense;

                case UpgradeType.HealthBonus:                   return UpgradeClass.Defense;
                case UpgradeType.Counterback:                   return UpgradeClass.Defense;
                case UpgradeType.InvincibilityContact:          return UpgradeClass.Defense;
                case UpgradeType.InvincibilityLaser:            return UpgradeClass.Defense;
                    
                case UpgradeType.SwapConstraint:                return UpgradeClass.Tech;
                case UpgradeType.CargoBonus:                    return UpgradeClass.Tech;
                case UpgradeType.OneShotPerPressConstraint:     return UpgradeClass.Tech;
                case UpgradeType.MiniShield:                    return UpgradeClass.Tech;

                case UpgradeType.ScoreBonus:                    return UpgradeClass.Score;
                case UpgradeType.ScoreComboBonus:               return UpgradeClass.Score;
                case UpgradeType.ScoreComboLossBonus:           return UpgradeClass.Score;
                case UpgradeType.AllowOneMiss:                  return UpgradeClass.Score;
                    
                case UpgradeType.WeaponBotsBonus:               return UpgradeClass.Weapon;
                case UpgradeType.WeaponContactBonus:            return UpgradeClass.Weapon;
                case UpgradeType.WeaponEnergyBonus:             return UpgradeClass.Weapon;
                case UpgradeType.WeaponHeavyBonus:              return UpgradeClass.Weapon;
                case UpgradeType.WeaponBulletBonus:             return UpgradeClass.Weapon;
                case UpgradeType.DropRateContactBonus:          return UpgradeClass.Weapon;
                case UpgradeType.DropRateHeavyBonus:            return UpgradeClass.Weapon;
                case UpgradeType.DropRateEnergyBonus:           return UpgradeClass.Weapon;
                case UpgradeType.DropRateBulletsBonus:          return UpgradeClass.Weapon;
                case UpgradeType.DropRateBotsBonus:             return UpgradeClass.Weapon;
                case UpgradeType.WeaponShieldBonus:             return UpgradeClass.Weapon;
                    
                default:
                    return UpgradeClass.Weapon;
            }
        }

        /// <summary>
        /// Default strengths for each type. The constructor does not call this;
        /// GetDisplayName(type) does. Types missing from the table, AllowOneMiss among them, get 0.
        /// </summary>
        static public float GetDefaultValue( UpgradeType u ) {
            switch( u ) {
                case UpgradeType.DamageBonus:                   return 0.1f;      // means x1.1 = 10%
                case UpgradeType.ReloadTimeBonus:               return 0.2f;      // means x1.2 = 20%
                case UpgradeType.ShieldBreaker:                 return 1f;          // means 1 dmg
                case UpgradeType.HealthBonus:                   return 2f;          // means 200% (+1 heart)
                case UpgradeType.Counterback:                   return 5f;          // means 5 dmg
                case UpgradeType.InvincibilityLaser:     return 0.5f;          // means x0.5 duration 
                case UpgradeType.InvincibilityContact:         return 0.5f;          // means x0.5 duration 
                case UpgradeType.ContactShock:       return 1f;          // means 1 dmg
                case UpgradeType.MiniShield:                    return 1f;

                case UpgradeType.SwapConstraint:                return 1f;
                case UpgradeType.OneShotPerPressConstraint:     return 1f;
                case UpgradeType.CargoBonus:              return 1f;          // means count
                
                case UpgradeType.ScoreBonus:                    return 0.2f;      // +20% points
                case UpgradeType.ScoreComboBonus:               return 1f;      // combo start at 1 instead of 0
                case UpgradeType.ScoreComboLossBonus:           return 1f;      // x0.5 combo points on loss
                
                case UpgradeType.DropRateContactBonus:          return 0.5f;      // +50% chance
                case UpgradeType.DropRateHeavyBonus:            return 0.5f;      // +50% chance
                case UpgradeType.DropRateEnergyBonus:           return 0.5f;      // +50% chance
                case UpgradeType.DropRateBulletsBonus:          return 0.5f;      // +50% chance
                case UpgradeType.DropRateBotsBonus:             return 0.5f;      // +50% chance
    
                case UpgradeType.WeaponBotsBonus:               return 0.2f;      // +20% health per bot
                case UpgradeType.WeaponBulletBonus:             return 1f;          // unlocked
                case UpgradeType.WeaponContactBonus:            return 0.5f;      // means +50% damages
                case UpgradeType.WeaponEnergyBonus:             return 1f;          // unlocked
                case UpgradeType.WeaponHeavyBonus:              return 1f;          // unlocked
                case UpgradeType.WeaponShieldBonus:             return 0.2f;      // +20%
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Only the drop-rate types and WeaponBotsBonus have a second value here. For the drop-rate
        /// types it is the damage amount that ApplyToWeapon passes to matching weapons. Every other
        /// type gets 0.
        /// </summary>
        static public float GetDefaultSecondValue( UpgradeType u ) {
            switch( u ) {
                case UpgradeType.DropRateContactBonus:          return 0.15f;      // +15% damages
                case UpgradeType.DropRateHeavyBonus:            return 0.15f;      // +15% damages
                case UpgradeType.DropRateEnergyBonus:           return 0.15f;      // +15% damages
                case UpgradeType.DropRateBulletsBonus:          return 0.15f;      // +15% damages
                case UpgradeType.DropRateBotsBonus:             return 0.15f;      // +15% damages
                case UpgradeType.WeaponBotsBonus:               return 1f;

                default:
                    return 0f;
            }
        }
        
        /// <summary>
        /// Caps come from this table alone, and a type missing from it gets 0. ScoreBonus's 999999
        /// sits far above every other cap listed, which run from 1 to 5.
        /// </summary>
        static public int GetMaxCount( UpgradeType u ) {
            switch( u ) {
                case UpgradeType.DamageBonus:                   return 5;          
                case UpgradeType.SwapConstraint:                return 1;
                case UpgradeType.ReloadTimeBonus:               return 1;          
                case UpgradeType.HealthBonus:                   return 3;         
                case UpgradeType.ShieldBreaker:                 return 1;          
                case UpgradeType.Counterback:                   return 1;          
                case UpgradeType.InvincibilityLaser:     return 1;         
                case UpgradeType.InvincibilityContact:         return 1;           
                case UpgradeType.ContactShock:       return 1;     
                case UpgradeType.MiniShield:                    return 1;           
                case UpgradeType.CargoBonus:             return 2;           
                case UpgradeType.OneShotPerPressConstraint:     return 1;          
                case UpgradeType.ScoreBonus:                    return 999999;      
                case UpgradeType.ScoreComboBonus:               return 1;          
                case UpgradeType.ScoreComboLossBonus:           return 1;      
                case UpgradeType.AllowOneMiss:                  return 1;           
                case UpgradeType.DropRateContactBonus:          return 1;      
                case UpgradeType.DropRateHeavyBonus:            return 1;      
                case UpgradeType.DropRateEnergyBonus:           return 1;      
                case UpgradeType.DropRateBulletsBonus:          return 1;      
                case UpgradeType.DropRateBotsBonus:             return 1;     
                case UpgradeType.WeaponBotsBonus:               return 1;           
                case UpgradeType.WeaponContactBonus:            return 1;       
                case UpgradeType.WeaponEnergyBonus:             return 1;           
                case UpgradeType.WeaponHeavyBonus:              return 1;           
                case UpgradeType.WeaponBulletBonus:             return 1;      
                case UpgradeType.WeaponShieldBonus:             return 1;          

                default:
                    return 0;
            }
        }

        /// <summary>
        /// The drop-rate variant and the weapon-bonus variant of a class map to the same value.
        /// Global types, types not tied to weapons, and unlisted types all give None.
        /// WeaponShieldBonus is the only type that maps to Shield.
        /// </summary>
        static public WeaponClass GetWeaponClass( UpgradeType u ) {
            switch( u ) {
                case UpgradeType.DamageBonus:                return WeaponClass.None;
                case UpgradeType.HealthBonus:                return WeaponClass.None;
                case UpgradeType.SwapConstraint:             return WeaponClass.None;
                case UpgradeType.ReloadTimeBonus:            return WeaponClass.None;
                case UpgradeType.ScoreBonus:                 return WeaponClass.None;
                case UpgradeType.CargoBonus:          return WeaponClass.None;
                case UpgradeType.ShieldBreaker:              return WeaponClass.None;
                case UpgradeType.Counterback:                return WeaponClass.None;
                case UpgradeType.ScoreComboBonus:            return WeaponClass.None;
                case UpgradeType.ScoreComboLossBonus:        return WeaponClass.None;
                case UpgradeType.InvincibilityContact:       return WeaponClass.None;
                case UpgradeType.InvincibilityLaser:         return WeaponClass.None;
                case UpgradeType.OneShotPerPressConstraint:  return WeaponClass.None;
                case UpgradeType.AllowOneMiss:                  return WeaponClass.None;
                case UpgradeType.ContactShock:    return WeaponClass.None;
                case UpgradeType.MiniShield:                    return WeaponClass.None;
                    
                case UpgradeType.DropRateBotsBonus:          return WeaponClass.Bots;
                case UpgradeType.DropRateBulletsBonus:       return WeaponClass.Bullets;
                case UpgradeType.DropRateContactBonus:       return WeaponClass.Contact;
                case UpgradeType.DropRateEnergyBonus:        return WeaponClass.Energy;
                case UpgradeType.DropRateHeavyBonus:         return WeaponClass.Heavy;

                case UpgradeType.WeaponBotsBonus:            return WeaponClass.Bots;
                case UpgradeType.WeaponContactBonus:         return WeaponClass.Contact;
                case UpgradeType.WeaponEnergyBonus:          return WeaponClass.Energy;
                case UpgradeType.WeaponHeavyBonus:           return WeaponClass.Heavy;
                case UpgradeType.WeaponBulletBonus:          return WeaponClass.Bullets;
                case UpgradeType.WeaponShieldBonus:          return WeaponClass.Shield;
                default:
                    return WeaponClass.None;
            }
        }
        #endregion
        
        static public string GetDisplayName( UpgradeType upgrade, float effect, float effect2 ) {
            // All formatting is handed to UpgradeFormatter with the numbers exactly as given.
            return UpgradeFormatter.ToString( upgrade, effect, effect2 );
        }

        /// <summary>
        /// Names a type at its default strengths without building an Upgrade. A constructed
        /// upgrade's displayName can differ from this result if it was given other values.
        /// </summary>
        static public string GetDisplayName( UpgradeType upgrade ) {
            var d   = GetDefaultValue( upgrade );
            var d2  = GetDefaultSecondValue( upgrade );
            return GetDisplayName( upgrade, d, d2 );
        }

        /// <summary>
        /// Returns a lowercase style key. Unlike GetUpgradeClass, which puts all weapon types under
        /// Weapon, it splits them by class. Only WeaponShieldBonus gets "shield", and unlisted
        /// types get "weapon".
        /// </summary>
        static public string GetTint( UpgradeType u ) {
            switch( u ) {
                case UpgradeType.DamageBonus:                   return "offense";
                case UpgradeType.ReloadTimeBonus:               return "offense";
                case UpgradeType.ShieldBreaker:                 return "offense";
                case UpgradeType.ContactShock:                  return "offense";

                case UpgradeType.HealthBonus:                   return "defense";
                case UpgradeType.Counterback:                   return "defense";
                case UpgradeType.InvincibilityContact:          return "defense";
                case UpgradeType.InvincibilityLaser:            return "defense";
                    
                case UpgradeType.SwapConstraint:                return "tech";
                case UpgradeType.CargoBonus:                    return "tech";
                case UpgradeType.OneShotPerPressConstraint:     return "tech";
                case UpgradeType.MiniShield:                    return "tech";

                case UpgradeType.ScoreBonus:                    return "score";
                case UpgradeType.ScoreComboBonus:               return "score";
                case UpgradeType.ScoreComboLossBonus:           return "score";
                case UpgradeType.AllowOneMiss:                  return "score";
                    
                case UpgradeType.WeaponBotsBonus:               return "bots";
                case UpgradeType.DropRateBotsBonus:             return "bots";

                case UpgradeType.WeaponBulletBonus:             return "bullets";
                case UpgradeType.DropRateBulletsBonus:          return "bullets";

                case UpgradeType.WeaponContactBonus:            return "contact";
                case UpgradeType.DropRateContactBonus:          return "contact";

                case UpgradeType.WeaponEnergyBonus:             return "energy";
                case UpgradeType.DropRateEnergyBonus:           return "energy";

                case UpgradeType.WeaponHeavyBonus:              return "heavy";
                case UpgradeType.DropRateHeavyBonus:            return "heavy";

                case UpgradeType.WeaponShieldBonus:             return "shield";

                default:
                    return "weapon";
            }
        }
    }

}
