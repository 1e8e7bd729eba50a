/*
 * Tests upgrades and weapon bonuses, each on an engine reset by the constructor. Most tests load
 * PlayerScene's scene, drive it by holding keys and stepping frames, then read the ship, its
 * weapons, the score, the drops and the upgrade list. Own adds an upgrade to the run without the
 * pickup, while PickUpgrade goes through the real pickup and records control locks. EffectsNamed
 * counts live special effects by name prefix. Scene tests end by asserting Engine.Exceptions is
 * empty, so an error raised by game code during the frames fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Weapon bonuses from cargos, upgrade pickups, the run's upgrade list and the code that reads it, in the Game
/// scene of PlayerScene.
/// </summary>
public class UpgradeTests
{
    public UpgradeTests()
    {
        // xUnit builds a new instance for every test, so each test starts on a freshly reset
        // engine.
        Engine.Reset();
    }

    /// <summary>What a pick does to the run: the upgrade is listed, then applied.</summary>
    static Upgrade Own(UpgradeType type)
    {
        // Uses the upgrade type's default value. The upgrade is listed before ApplyUpgrade, so an
        // apply that reads the list's total already counts this upgrade.
        var upgrade = new Upgrade(type, Upgrade.GetDefaultValue(type));
        UpgradesListScript.instance.upgrades.Add(upgrade);
        upgrade.ApplyUpgrade();
        return upgrade;
    }

    /// <summary>The ship flies onto an upgrade (its widget shows the name) and picks it; returns once its controls are back.</summary>
    static UpgradePickableScript PickUpgrade(PlayerScript player, UpgradeType type, List<bool> locks)
    {
        // Puts the pickup 1.5 units right of the ship; 15 frames of RightArrow bring the ship onto
        // it.
        UpgradePickableScript pickable = PlayerScene.Pickable(type, player.transform.position + new Vector3(1.5f, 0f));
        // Records every lock value the ship raises; the handler stays subscribed after this helper
        // returns.
        player.OnControlLock += locks.Add;
        PlayerScene.Hold(KeyCode.RightArrow, 15);
        Assert.Same(pickable, player.Pickable);
        // The upgrade widget shows the display name upper-cased.
        Assert.Equal(pickable.upgrade.displayName.ToUpper(), Object.FindObjectOfType<UpgradeWidget>().upgradeLabel.text);
        // Space picks the upgrade. Controls lock at once, are still locked after 280 frames and
        // are free within 20 more, so a pick takes at most 300 frames.
        PlayerScene.Hold(KeyCode.Space, 1);
        Assert.True(player.ControlsLocked);
        PlayerScene.Frames(280);
        Assert.True(player.ControlsLocked);
        PlayerScene.Frames(20);
        return pickable;
    }

    static int EffectsNamed(string name)
    {
        // Uses a prefix match, so instantiated copies whose names carry a suffix still count.
        return Object.FindObjectsOfType<SpecialEffectScript>().Count(e => e.name.StartsWith(name));
    }

    [Fact]
    public void CacheCargoKilledByShotsLeavesAnAllowedWeaponToPullInAndPick()
    {
        PlayerScript player = PlayerScene.Load();
        GameObject cargo = new GameObject("Cargo") { tag = "Enemy" };
        // The cargo stays inactive until the health, collider and drop source are set, so its
        // components start with them in place when SetActive(true) runs.
        cargo.SetActive(false);
        cargo.AddComponent<SpriteRenderer>();
        cargo.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
        cargo.AddComponent<SimpleAnimator>();
        cargo.AddComponent<BehaviorScript>();
        HealthScript health = cargo.AddComponent<HealthScript>();
        health.hp = 3f;
        health.effects = new HealthDamageEffects[0];
        // The drop object is kept so the test can read the weapon that replaces Cache after one
        // frame.
        var drop = new CargoDrop { transform = cargo.transform, bonus = WeaponEnum.Cache };
        cargo.AddComponent<CargoScript>().dropSources = new[] { drop };
        cargo.SetActive(true);
        PlayerScene.Frames(1);
        Assert.Contains(drop.bonus, new[] { WeaponEnum.Shotgun, WeaponEnum.Laser, WeaponEnum.MachineGun });

        // 45 frames of X fire destroy the 3 hp cargo; Unity makes a destroyed object compare equal
        // to null.
        PlayerScene.Hold(KeyCode.X, 45);
        Assert.True(cargo == null);
        BonusScript bonus = Object.FindObjectOfType<BonusScript>();
        Assert.Equal(drop.bonus, bonus.weaponValue);
        Assert.Equal(WeaponBank.GetWeapon(drop.bonus).weaponClass, bonus.weaponClass);

        // Far from the ship it drifts left; within reach it is pulled in, and it shows its name on touch.
        float x = bonus.transform.position.x;
        PlayerScene.Frames(10);
        // The bonus drifts left 0.005 per frame, so after 10 frames it sits at x − 0.05, checked
        // to 4 decimals.
        Assert.Equal(x - 10 * 0.005f, bonus.transform.position.x, 4);
        PlayerScene.Hold(KeyCode.RightArrow, 30);
        x = bonus.transform.position.x;
        PlayerScene.Frames(30);
        // Once the ship is near, the bonus moves left by more than the 30 × 0.005 = 0.15 that
        // drift alone gives, so it is being pulled in.
        Assert.True(bonus.transform.position.x < x - 30 * 0.005f);
        PlayerScene.Hold(KeyCode.RightArrow, 10);
        Assert.Same(bonus, player.Pickable);
        Assert.Equal(bonus.weaponName.ToUpper(), Object.FindObjectOfType<BonusWidget>().label.text);

        List<UnlockWeaponResult> unlocks = GameSaveHandler.Save.unlocks.weapons;
        // The count is summed because the save may have no entry yet (giving 0). After the pick,
        // exactly one entry must exist, holding before + 1.
        int before = unlocks.Where(u => u.weapon == drop.bonus).Sum(u => u.count);
        PlayerScene.Hold(KeyCode.Space, 1);
        Assert.True(bonus == null);
        Assert.Equal(drop.bonus, player.CurrentWeapon.weapon);
        Assert.Equal(before + 1, unlocks.Single(u => u.weapon == drop.bonus).count);

        // A bonus left alone explodes a second after its time is out.
        BonusScript alone = SpecialEffectsBank.Create("bonus", new Vector3(6f, 3f)).GetComponent<BonusScript>();
        alone.SetWeapon(WeaponEnum.Laser);
        // At 60 frames per second, the bonus still exists 5 frames before 6 s (355 frames) and is
        // gone 5 frames after (365 frames), leaving one medium explosion.
        PlayerScene.Frames(60 * 6 - 5);
        Assert.False(alone == null);
        PlayerScene.Frames(10);
        Assert.True(alone == null);
        Assert.Equal(1, EffectsNamed("ExplosionMedium-01"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HealthBonusPickLocksTheShipThenListsAndAppliesTheUpgrade()
    {
        PlayerScript player = PlayerScene.Load();
        List<UnlockUpgradeResult> unlocks = GameSaveHandler.Save.unlocks.upgrades;
        int before = unlocks.Where(u => u.upgrade == UpgradeType.HealthBonus).Sum(u => u.count);
        var locks = new List<bool>();

        UpgradePickableScript pickable = PickUpgrade(player, UpgradeType.HealthBonus, locks);
        Assert.False(player.ControlsLocked);
        // One lock and one unlock were raised, in that order.
        Assert.Equal(new[] { true, false }, locks);
        Assert.True(pickable == null);
        Assert.Equal(UpgradeType.HealthBonus, UpgradesListScript.instance.upgrades.Single().type);
        // Both the current hp and the starting hp are 5, which matches the "+2 HP" the pause shows
        // below.
        Assert.Equal(5f, player.Health.hp);
        Assert.Equal(5f, player.Health.StartHP);
        Assert.Equal(before + 1, unlocks.Single(u => u.upgrade == UpgradeType.HealthBonus).count);

        // The pause lists it under its class.
        PlayerScene.Hold(KeyCode.P, 1);
        // 90 frames give the pause screen time to open before its labels are read.
        PlayerScene.Frames(90);
        Assert.Equal("+2 HP", PlayerScene.Pause.upgrades.defenseLabel.text);
        Assert.Equal("NONE", PlayerScene.Pause.upgrades.offenseLabel.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MiniShieldPickShowsABubbleThatTakesAnEnemyShotAndReloads()
    {
        PlayerScript player = PlayerScene.Load();
        MinishieldScript minishield = player.GetComponentInChildren<MinishieldScript>();
        Assert.False(minishield.sprite.enabled);
        PickUpgrade(player, UpgradeType.MiniShield, new List<bool>());
        Assert.True(minishield.sprite.enabled);
        Assert.True(minishield.collider2d.enabled);

        ShotScript shot = PlayerScene.EnemyShot(player.transform.position + new Vector3(0.5f, 0f), 1f);
        // The shot's collider is shrunk and the shot is placed 0.5 ahead of the ship; hp staying
        // at 3 shows the bubble took the hit, not the ship.
        shot.GetComponent<CircleCollider2D>().radius = 0.05f;
        PlayerScene.Frames(1);
        // The shot is removed after one frame so it can't hit again.
        Object.Destroy(shot.gameObject);
        Assert.Equal(3f, player.Health.hp);
        Assert.False(minishield.collider2d.enabled);
        PlayerScene.Frames(60 * 5);
        Assert.False(minishield.collider2d.enabled);
        // The bubble's collider is still off after 300 frames and back on within 12 more, so it
        // reloads after roughly 5 s.
        PlayerScene.Frames(12);
        Assert.True(minishield.collider2d.enabled);
        Assert.True(minishield.sprite.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ListQueriesSumTheOwnedUpgradesAndAnswerNoneWithoutAList()
    {
        // With no UpgradesListScript in the scene, every query answers false or 0.
        Assert.False(UpgradesListScript.HasUpgrade(UpgradeType.DamageBonus));
        Assert.Equal(0f, UpgradesListScript.GetCumulatedValue(UpgradeType.DamageBonus));
        Assert.Equal(0f, UpgradesListScript.GetWeaponDropRateBonusForClass(WeaponClass.Energy));
        Assert.Equal(0f, UpgradesListScript.GetBotsHPBonus());

        UpgradesListScript list = new GameObject("Upgrades").AddComponent<UpgradesListScript>();
        list.upgrades.AddRange(new[]
        {
            new Upgrade(UpgradeType.DamageBonus, 0.1f), new Upgrade(UpgradeType.DamageBonus, 0.1f),
            new Upgrade(UpgradeType.DropRateEnergyBonus, 0.5f), new Upgrade(UpgradeType.WeaponBotsBonus, 0.2f),
        });
        Assert.True(UpgradesListScript.HasUpgrade(UpgradeType.DamageBonus));
        Assert.False(UpgradesListScript.HasUpgrade(UpgradeType.MiniShield));
        // The two 0.1 damage bonuses sum to 0.2.
        Assert.Equal(0.2f, UpgradesListScript.GetCumulatedValue(UpgradeType.DamageBonus), 5);
        // With the second argument true, the single 0.5 energy drop-rate upgrade reads as 0.15.
        // This is the same share the damage test sees when the laser's bonus goes from 0.2 to
        // 0.35.
        Assert.Equal(0.15f, UpgradesListScript.GetCumulatedValue(UpgradeType.DropRateEnergyBonus, true), 5);
        Assert.Equal(0.5f, UpgradesListScript.GetWeaponDropRateBonusForClass(WeaponClass.Energy));
        Assert.Equal(0f, UpgradesListScript.GetWeaponDropRateBonusForClass(WeaponClass.Bots));
        Assert.Equal(0.2f, UpgradesListScript.GetBotsHPBonus());
        Assert.Equal(1f, UpgradesListScript.GetBotsAmmoBonus());
    }

    [Fact]
    public void DamageBonusReachesEveryWeaponOnceIncludingOneArmedLater()
    {
        PlayerScript player = PlayerScene.Load(WeaponEnum.Shotgun);
        // Reads the bonus from the LauncherScript on the weapon's first child.
        Func<WeaponScript, float> bonus = w => w.transform.GetChild(0).GetComponent<LauncherScript>().DamagesBonus;
        Upgrade first = Own(UpgradeType.DamageBonus);
        // The second weapon is inactive, yet it still gets the 0.1 bonus.
        Assert.False(player.Weapon2.gameObject.activeSelf);
        Assert.Equal(0.1f, bonus(player.Weapon1), 5);
        Assert.Equal(0.1f, bonus(player.Weapon2), 5);

        // C switches weapons; a laser bonus then appears at the ship and is picked with Space two
        // frames later.
        PlayerScene.Hold(KeyCode.C, 1);
        BonusScript laser = SpecialEffectsBank.Create("bonus", player.transform.position).GetComponent<BonusScript>();
        laser.SetWeapon(WeaponEnum.Laser);
        PlayerScene.Frames(2);
        PlayerScene.Hold(KeyCode.Space, 1);
        Assert.Equal(WeaponEnum.Laser, player.CurrentWeapon.weapon);
        Assert.Equal(0.1f, bonus(player.CurrentWeapon), 5);

        Own(UpgradeType.DamageBonus);
        // The first upgrade is applied a second time, yet each weapon reads 0.2, not 0.3: the
        // bonus is set from the list's two entries, not added per apply.
        first.ApplyUpgrade();
        Assert.Equal(0.2f, bonus(player.Weapon1), 5);
        Assert.Equal(0.2f, bonus(player.Weapon2), 5);
        PlayerScene.Hold(KeyCode.X, 2);
        // With the 0.2 bonus, the first shot found deals 1.2.
        Assert.Equal(1.2f, Object.FindObjectsOfType<ShotScript>().First().damage, 5);

        // A drop-rate bonus adds its damage to the weapons of its class only.
        Own(UpgradeType.DropRateEnergyBonus);
        Assert.Equal(0.2f, bonus(player.Weapon1), 5);
        // Only the energy-class laser gains the 0.15, going from 0.2 to 0.35; the other weapon
        // stays at 0.2.
        Assert.Equal(0.35f, bonus(player.Weapon2), 5);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ScoreUpgradesRaisePointsAndCombo()
    {
        PlayerScene.Load();
        ScoreScript score = PlayerScene.Score;
        Own(UpgradeType.ScoreBonus);
        Own(UpgradeType.ScoreBonus);
        score.AddPoints(100);
        // With two score bonuses owned, 100 points count as 140 in the wave total.
        Assert.Equal(140, score.TotalWave);

        // A hit kill-all wave with a miss earns only the combo upgrade's +1; one hit in a labyrinth is allowed.
        Own(UpgradeType.ScoreComboBonus);
        score.CommitScore(new LevelScore { damages = 1, enemiesMissed = 1 });
        Assert.Equal(2, score.Combo);
        Own(UpgradeType.AllowOneMiss);
        score.SetWaveType(ScoreWaveType.Labyrinth);
        score.CommitScore(new LevelScore { damages = 1, hits = 1 });
        Assert.Equal(4, score.Combo);

        // Half the loss, rounded up.
        Own(UpgradeType.ScoreComboLossBonus);
        score.LoseCombo(3);
        // Starting from combo 4, a loss of 3 is halved and rounded up to 2, which leaves 2.
        Assert.Equal(2, score.Combo);
    }

    [Fact]
    public void ContactHurtsTheShipHalfAndItsShockwaveWaitsForTheCooldown()
    {
        PlayerScript player = PlayerScene.Load();
        Own(UpgradeType.InvincibilityContact);
        Own(UpgradeType.ContactShock);
        Vector3 at = player.transform.position;

        HealthScript enemy = PlayerScene.Enemy(at, 20f, 0);
        PlayerScene.Frames(1);
        // The contact costs the ship 0.5, taking hp from 3 to 2.5, and raises one shockwave.
        Assert.Equal(2.5f, player.Health.hp);
        Assert.Equal(1, EffectsNamed("ContactShockwave"));
        Object.Destroy(enemy.gameObject);
        PlayerScene.Frames(30);

        enemy = PlayerScene.Enemy(at, 20f, 0);
        PlayerScene.Frames(1);
        // A second contact 31 frames after the first raises no shockwave, and the first shockwave
        // is already gone by then.
        Assert.Equal(0, EffectsNamed("ContactShockwave"));
        Object.Destroy(enemy.gameObject);
        PlayerScene.Frames(60);

        PlayerScene.Enemy(at, 20f, 0);
        PlayerScene.Frames(1);
        // 91 frames after the first contact, a third contact costs another 0.5 and raises a
        // shockwave again, so the cooldown lies between 31 and 91 frames.
        Assert.Equal(2f, player.Health.hp);
        Assert.Equal(1, EffectsNamed("ContactShockwave"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LaserShieldDropsEnemyLaserHitsUntilDrainedAndReloads()
    {
        PlayerScript player = PlayerScene.Load();
        HealthScript health = player.Health;
        Own(UpgradeType.InvincibilityLaser);
        Assert.True(player.GetComponentInChildren<LaserInvincibilityScript>().laserShieldSprite.enabled);
        // A pass-through damage filter, as a shield weapon not raised answers, changes nothing.
        health.CanDamage += (damage, source) => damage;
        Action<WeaponClass, float> hit = (weaponClass, expected) =>
        {
            // Fires an enemy shot at the ship's position with the given class, steps one frame and
            // checks hp.
            PlayerScene.EnemyShot(player.transform.position, 1f).weaponClass = weaponClass;
            PlayerScene.Frames(1);
            Assert.Equal(expected, health.hp);
        };

        // A bullet shot passes the laser shield: hp goes from 3 to 2.
        hit(WeaponClass.Bullets, 2f);
        PlayerScene.Frames(70);
        hit(WeaponClass.Energy, 2f);
        PlayerScene.Frames(35);
        // An energy shot 35 frames after the blocked one gets through, since the shield is
        // drained.
        hit(WeaponClass.Energy, 1f);
        PlayerScene.Frames(130);
        // After 130 frames the shield has reloaded and blocks again, so hp stays 1.
        hit(WeaponClass.Energy, 1f);

        // Off during a warp.
        player.PrepareWarp();
        Assert.False(player.GetComponentInChildren<LaserInvincibilityScript>().laserShieldSprite.enabled);
        player.EndWarp(0f);
        Assert.True(player.GetComponentInChildren<LaserInvincibilityScript>().laserShieldSprite.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ModuleRunsWhileItsUpgradeIsOwnedAndTheWeaponMatches()
    {
        PlayerScript player = PlayerScene.Load(WeaponEnum.Laser);
        // The module is built inactive and parented to the ship, so its components start with the
        // ship as parent and the Player tag set.
        var module = new GameObject("Module") { tag = "Player" };
        module.SetActive(false);
        module.transform.parent = player.transform;
        PlayerModuleWeapon weapon = module.AddComponent<PlayerModuleWeapon>();
        module.AddComponent<PlayerModuleScript>();
        module.SetActive(true);
        PlayerScene.Frames(1);
        // Without its upgrade, the module weapon is disabled.
        Assert.False(weapon.enabled);

        Own(UpgradeType.WeaponBulletBonus);
        PlayerScene.Frames(1);
        Assert.True(weapon.enabled);
        // Switching to the other weapon disables the module, and switching back enables it again.
        PlayerScene.Hold(KeyCode.C, 1);
        Assert.False(weapon.enabled);
        PlayerScene.Hold(KeyCode.C, 1);
        Assert.True(weapon.enabled);
        // Locked controls also disable it.
        player.LockControls();
        PlayerScene.Frames(1);
        Assert.False(weapon.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RaygunModuleEndsItsLaserOnceAtEachSweepAndRestartsIt()
    {
        string[] names = { "ModuleLaser-LaserDebut", "ModuleLaser-LaserBoucle", "ModuleLaser-LaserFin" };
        // The three laser effects are added to the effects bank's sources while the scene loads,
        // before the module exists.
        PlayerScript player = PlayerScene.Load(rest: () =>
            Object.FindObjectOfType<SpecialEffectsBank>().sources.AddRange(names.Select(n => PlayerScene.Effect(n, true))));
        var module = new GameObject("Raygun") { tag = "Player" };
        module.SetActive(false);
        module.transform.parent = player.transform;
        module.transform.localPosition = Vector3.zero;
        RaygunWeapon raygun = module.AddComponent<RaygunWeapon>();
        raygun.spriteRenderer = module.AddComponent<SpriteRenderer>();
        raygun.animator = PlayerScene.Animator(module, "load", "loaded", "attack", "unload", "default");
        raygun.laser = PlayerScene.Child<SpriteRenderer>(module, "Laser").gameObject;
        module.AddComponent<PlayerModuleScript>();
        module.SetActive(true);
        Own(UpgradeType.WeaponBulletBonus);
        Func<string, int> shown = name => Object.FindObjectsOfType<SpecialEffectScript>().Count(e => e.name.StartsWith(name));

        // A sweep of 0.75 down, then a 2 s pause: the laser ends once, and fires again in the pause's last 0.2 s.
        PlayerScene.Frames(40);
        // None of the start or loop effects is live after 40 frames, and no end effect is live
        // after 80.
        Assert.Equal(0, shown(names[0]) + shown(names[1]));
        PlayerScene.Frames(40);
        Assert.Equal(0, shown(names[2]));
        int restarts = 0;
        for (int i = 0; i < 90; i++)
        {
            PlayerScene.Frames(1);
            // Adds the number of live start effects each frame, so any frame with one counts
            // toward restarts.
            restarts += shown(names[0]);
        }
        Assert.True(restarts > 0);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OneShotPerPressConstraintMakesThePressWeaponsAutomatic()
    {
        PlayerScript player = PlayerScene.Load(WeaponEnum.Shotgun);
        // C switches to the second weapon. Held for 60 frames, it attacks 5 times; count is summed
        // because one attack can report several shots.
        PlayerScene.Hold(KeyCode.C, 1);
        int shots = 0;
        player.OnAttack += (weapon, count) => shots += count;
        PlayerScene.Hold(KeyCode.X, 60);
        Assert.Equal(5, shots);

        Own(UpgradeType.OneShotPerPressConstraint);
        Assert.True(player.AutoAttack);
        shots = 0;
        PlayerScene.Hold(KeyCode.X, 60);
        // With the constraint, the weapon fires automatically and the same 60 frames give 10
        // attacks.
        Assert.Equal(10, shots);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DropsFollowLevelDistanceClassBonusExclusionsAndHistory()
    {
        PlayerScene.Load();
        BonusDropScript supply = BonusDropScript.Instance;
        // The generator's run and level, which its own logic sets; the scene has no generator running.
        var generatorObject = new GameObject("Level");
        // The generator stays inactive, so its own code doesn't run; only its properties are set.
        generatorObject.SetActive(false);
        LevelGenerator generator = generatorObject.AddComponent<LevelGenerator>();
        Action<int, int> at = (run, level) =>
        {
            // Reflection sets the static Instance and the generator's Run and Level for the drop
            // code to read.
            typeof(LevelGenerator).GetProperty("Instance").SetValue(null, generator);
            typeof(LevelGenerator).GetProperty("Run").SetValue(generator, run);
            typeof(LevelGenerator).GetProperty("Level").SetValue(generator, level);
        };
        Func<int, List<WeaponEnum>> drops = count => Enumerable.Range(0, count).Select(i => supply.GetWeapon()).ToList();

        // The SMG (start and equipped) never drops. A level 7 laser is too far above level 1 in the first run,
        // but not in the second, nor with its class's drop-rate upgrade.
        WeaponBank.GetWeapon(WeaponEnum.Laser).level = 7;
        at(1, 1);
        // In run 1, level 1, the 30 drops hold only MachineGun and Shotgun, compared sorted by
        // name.
        Assert.Equal(new[] { WeaponEnum.MachineGun, WeaponEnum.Shotgun }, drops(30).Distinct().OrderBy(w => w.ToString()));
        at(2, 1);
        Assert.Contains(WeaponEnum.Laser, drops(60));
        at(1, 1);
        Own(UpgradeType.DropRateEnergyBonus);
        // The history is cleared so that the 60 drops checked below start a fresh sequence.
        supply.ResetHistory();
        List<WeaponEnum> list = drops(60);
        Assert.Contains(WeaponEnum.Laser, list);
        Assert.DoesNotContain(WeaponEnum.SMG, list);

        // Drops come in pairs of two different weapons: then one is left and the history starts again.
        for (int i = 0; i < 60; i += 2)
        {
            // Each pair (0,1), (2,3) and so on holds two different weapons.
            Assert.NotEqual(list[i], list[i + 1]);
        }
        // For some pair i from 1 to 29, its first drop repeats one of the previous pair's, at
        // list[2i − 1] or list[2i − 2].
        Assert.Contains(Enumerable.Range(1, 29), i => list[2 * i] == list[2 * i - 1] || list[2 * i] == list[2 * i - 2]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BonusDriftsBlinksAndARejectedOneIsPushedAwayAndLivesLess()
    {
        PlayerScene.Load();
        BonusScript bonus = SpecialEffectsBank.Create("bonus", new Vector3(4f, 3f)).GetComponent<BonusScript>();
        bonus.SetWeapon(WeaponEnum.Laser);
        PlayerScene.Frames(60);
        // 60 frames of drift at 0.005 per frame take x from 4 to 3.7, while y stays 3.
        Assert.Equal(4f - 60 * 0.005f, bonus.transform.position.x, 3);
        Assert.Equal(3f, bonus.transform.position.y, 3);

        Vector3 from = bonus.transform.position;
        bonus.Rejected();
        Assert.False(bonus.Enabled);
        // A rejected bonus is disabled. Within 62 frames it is enabled again and has been pushed
        // 1.3 to 1.34 units.
        PlayerScene.Frames(62);
        Assert.True(bonus.Enabled);
        Assert.InRange(Vector3.Distance(from, bonus.transform.position), 1.3f, 1.34f);

        // Its time is cut to 4 s: it blinks from 2.8 s and explodes a second after 4 s.
        SpriteRenderer sprite = bonus.GetComponent<SpriteRenderer>();
        PlayerScene.Frames(60);
        // Counting from its creation, 182 frames (about 3.03 s) have passed, which is past 2.8 s,
        // so its alpha has dropped.
        Assert.True(sprite.color.a < 1f);
        PlayerScene.Frames(130);
        // 312 frames (5.2 s) is past 4 s plus a second, so the bonus has exploded.
        Assert.True(bonus == null);
        Assert.Empty(Engine.Exceptions);
    }
}
