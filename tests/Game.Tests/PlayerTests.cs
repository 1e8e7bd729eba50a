/*
 * Checks the player ship's behaviour by loading PlayerScene and feeding keyboard presses through
 * Engine frames: movement and screen clamping, pooled weapon fire, weapon swap and pickup, the
 * charger, health with invincibility, pause, the combo score, damage filtering, targeting with
 * burns, pool reuse, the bot sound loop and the drill's impact animation. Each test changes live
 * scene objects and then asserts their state, and most end by checking that Engine.Exceptions is
 * empty. The frame counts are tied to the seconds in the tests' own comments at 60 frames per
 * second, so 30 frames are half a second.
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
/// The player ship in the Game scene (PlayerScene), driven by the keyboard device through engine frames.
/// </summary>
public class PlayerTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this constructor resets the engine before
    /// each test and no scene, key state or pooled object carries over between them.
    /// </summary>
    public PlayerTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void ShipMovesWithTheArrowKeysAndStaysOnScreen()
    {
        PlayerScript player = PlayerScene.Load();
        // The camera rectangle is read once here and later used as the clamp bounds, so the later
        // asserts compare the position to its xMax and yMax edges.
        Rect view = Camera.main.GetRect();
        float startX = player.transform.position.x;

        Engine.PressKey(KeyCode.RightArrow);
        // At 60 frames per second, 30 frames are half a second, and the asserted move of 3 units
        // means full speed is 6 units per second.
        PlayerScene.Frames(30);
        Assert.Equal(new Vector2(1f, 0f), player.Direction);
        Assert.Equal(startX + 3f, player.transform.position.x, 3);
        // 300 more frames of holding right would carry the ship far past the edge, so this part
        // checks only that the ship stops at view.xMax.
        PlayerScene.Frames(300);
        Engine.ReleaseKey(KeyCode.RightArrow);
        // Hold presses the key for the given number of frames and, judging by the following
        // asserts, releases it again, so right is already up and only the vertical position
        // changes here.
        PlayerScene.Hold(KeyCode.UpArrow, 300);
        Assert.Equal(view.xMax, player.transform.position.x, 3);
        Assert.Equal(view.yMax, player.transform.position.y, 3);

        // Slowed to half speed, then locked in place.
        player.ReduceSpeed(1f, 0.5f);
        // At half speed, 30 frames give half of the 3 units measured above, which is 1.5 units
        // left of the right edge. The precision is 2 decimals because the slow-down may be timed.
        PlayerScene.Hold(KeyCode.LeftArrow, 30);
        Assert.Equal(view.xMax - 1.5f, player.transform.position.x, 2);
        var locks = new List<bool>();
        // The handler collects every bool the event raises, so the later assert shows exactly one
        // raise with the value true.
        player.OnControlLock += locks.Add;
        player.LockControls();
        PlayerScene.Hold(KeyCode.DownArrow, 30);
        // Once the controls are locked, holding down does not move the ship away from the top
        // edge.
        Assert.Equal(view.yMax, player.transform.position.y, 3);
        Assert.Equal(new[] { true }, locks);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HoldingShootFiresPooledShotsThatKillAnEnemyForItsPoints()
    {
        PlayerScript player = PlayerScene.Load();
        int shots = 0;
        // The handler adds up the count reported by each attack, so a volley weapon would add
        // several shots per event.
        player.OnAttack += (weapon, count) => shots += count;
        // The enemy has 3 hp and is worth 50 points. An enemy placed at the origin in front of the
        // ship is killed within the first second of fire.
        HealthScript enemy = PlayerScene.Enemy(new Vector3(0f, 0f, 0f), 3f, 50);

        Engine.PressKey(KeyCode.X);
        PlayerScene.Frames(60);
        Assert.True(player.IsAttacking);
        // Unity's overloaded == makes a destroyed object compare equal to null, which is how the
        // test checks the enemy is gone.
        Assert.True(enemy == null);
        // The 50 points show up in the wave total, which confirms the kill was credited to the
        // score.
        Assert.Equal(50, PlayerScene.Score.TotalWave);

        // Three seconds of fire: 30 shots from a pool of 15 that expire after 1 s, none created beyond it.
        PlayerScene.Frames(120);
        Engine.ReleaseKey(KeyCode.X);
        // One frame after the release lets the player and the weapon see the key go up before
        // IsAttacking is checked.
        PlayerScene.Frames(1);
        // 180 frames are 3 seconds, so about 10 shots a second give about 30. The range allows for
        // timing at the start and the end.
        Assert.InRange(shots, 25, 31);
        Assert.False(player.IsAttacking);
        Assert.False(player.CurrentWeapon.IsAttacking);
        // The pool root still holds only its 15 children, so firing about 30 shots reused pooled
        // objects and created none.
        Assert.Equal(15, LauncherScript.ShotsRoot.transform.childCount);
        PlayerScene.Frames(70);
        // FindObjectsOfType skips inactive objects by default, so after 70 frames, more than the 1
        // s lifetime, every pooled shot has gone back to the inactive pool.
        Assert.Empty(Object.FindObjectsOfType<ShotScript>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SwappingAndPickingChangeTheWeaponInUse()
    {
        // Shotgun is passed as the second weapon, while SMG stays the weapon in use and fills the
        // primary slot of the widget.
        PlayerScript player = PlayerScene.Load(WeaponEnum.Shotgun);
        WeaponWidget view = PlayerScene.WeaponView;
        Assert.Equal(WeaponEnum.SMG, player.CurrentWeapon.weapon);
        Assert.Equal("SMG", view.primarySlot.weaponName.text);
        Assert.Equal("SHOTGUN", view.secondarySlot.weaponName.text);

        PlayerScene.Hold(KeyCode.C, 1);
        Assert.Equal(WeaponEnum.Shotgun, player.CurrentWeapon.weapon);
        // The weapon that is not in use has its GameObject turned off.
        Assert.False(player.Weapon1.gameObject.activeSelf);
        Assert.Equal("SHOTGUN", view.primarySlot.weaponName.text);
        Assert.Equal("SMG", view.secondarySlot.weaponName.text);

        // The shotgun fires one volley of five per press.
        int shots = 0;
        player.OnAttack += (weapon, count) => shots += count;
        // Sixty frames of held fire give exactly 5 shots, one volley. The shotgun does not fire
        // again automatically while the key stays down.
        PlayerScene.Hold(KeyCode.X, 60);
        Assert.Equal(5, shots);

        // Touching a bonus shows its weapon; picking it replaces the weapon in use.
        BonusScript bonus = SpecialEffectsBank.Create("bonus", player.transform.position).GetComponent<BonusScript>();
        bonus.SetWeapon(WeaponEnum.Laser);
        // Two frames let the bonus's collider contact register with the player before Pickable is
        // read.
        PlayerScene.Frames(2);
        Assert.Same(bonus, player.Pickable);
        BonusWidget widget = Object.FindObjectOfType<BonusWidget>();
        Assert.Equal("LASER", widget.label.text);

        PlayerScene.Hold(KeyCode.Space, 1);
        Assert.True(bonus == null);
        Assert.Equal(WeaponEnum.Laser, player.CurrentWeapon.weapon);
        // The picked Laser takes the place of the weapon in use, which after the swap is Weapon2.
        // The Shotgun object is destroyed, not kept.
        Assert.Same(player.CurrentWeapon, player.Weapon2);
        Assert.Equal(WeaponEnum.SMG, player.Weapon1.weapon);
        Assert.DoesNotContain(Object.FindObjectsOfType<WeaponScript>(), w => w.weapon == WeaponEnum.Shotgun);
        Assert.Equal("LASER", view.primarySlot.weaponName.text);
        Assert.Equal("SMG", view.secondarySlot.weaponName.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ChargerHeldChargesUntilFullAndFiresOnRelease()
    {
        // The setup callback builds a Charge weapon prefab with a Cannon child holding a
        // ChargerScript and adds it to the bank's sources. It borrows the shot prefab from the
        // first source's launcher, so no new shot asset is needed.
        PlayerScene.Load(WeaponEnum.Charge, () =>
        {
            WeaponBank bank = Object.FindObjectOfType<WeaponBank>();
            GameObject prefab = PlayerScene.Prefab("Charger", "Player");
            LauncherWeaponScript weapon = prefab.AddComponent<LauncherWeaponScript>();
            weapon.weapon = WeaponEnum.Charge;
            weapon.weaponClass = WeaponClass.Heavy;
            ChargerScript charger = PlayerScene.Prefab("Cannon", "Player", prefab).AddComponent<ChargerScript>();
            charger.shotPrefab = bank.sources[0].GetComponentInChildren<LauncherScript>().shotPrefab;
            bank.sources.Add(weapon);
        });
        // One frame on C swaps to the charger, the second weapon.
        PlayerScene.Hold(KeyCode.C, 1);

        // 2.5 s to full charge: nothing leaves in the first second; letting go fires one shot.
        Engine.PressKey(KeyCode.X);
        PlayerScene.Frames(60);
        // After 60 frames, one second of a 2.5 s charge, no shot has left yet.
        Assert.Empty(Object.FindObjectsOfType<ShotScript>());
        Engine.ReleaseKey(KeyCode.X);
        PlayerScene.Frames(1);
        // Releasing before the charge is full still fires exactly one shot.
        Assert.Single(Object.FindObjectsOfType<ShotScript>());

        // Held on, it fires by itself once full (the first shot is gone after its second).
        Engine.PressKey(KeyCode.X);
        PlayerScene.Frames(140);
        // The first shot's one-second life has ended by now, and 140 frames are less than the 150
        // frames of a full charge, so nothing is in flight.
        Assert.Empty(Object.FindObjectsOfType<ShotScript>());
        PlayerScene.Frames(20);
        // By frame 160 the charge passed full at frame 150 and the charger fired by itself,
        // although X is still held.
        Assert.Single(Object.FindObjectsOfType<ShotScript>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PlayerHitLosesHealthBlinksInvincibleAndDiesAtZero()
    {
        PlayerScript player = PlayerScene.Load();
        HealthScript health = player.Health;
        SpriteRenderer sprite = player.GetComponent<SpriteRenderer>();

        PlayerScene.EnemyShot(player.transform.position, 1f);
        PlayerScene.Frames(1);
        // The ship starts with 3 hp here, so one hit of 1 leaves 2.
        Assert.Equal(2f, health.hp);
        Assert.True(health.IsInvincible);

        // Invincible for a second: the ship blinks and a second hit does nothing.
        PlayerScene.EnemyShot(player.transform.position, 1f);
        bool hidden = false;
        // The loop samples the sprite every frame because blinking toggles renderer.enabled. A
        // single hidden frame within 20 proves the blink.
        for (int i = 0; i < 20; i++)
        {
            PlayerScene.Frames(1);
            hidden |= !sprite.enabled;
        }
        Assert.True(hidden);
        Assert.Equal(2f, health.hp);
        // 20 plus 45 frames pass the one-second invincibility, so it has ended and the sprite is
        // left visible.
        PlayerScene.Frames(45);
        Assert.False(health.IsInvincible);
        Assert.True(sprite.enabled);

        // Contact with an enemy hurts both sides by the other's DamageOnCollisionScript, once from each
        // side's collision handler (the ship is invincible after the first).
        HealthScript enemy = PlayerScene.Enemy(player.transform.position, 20f, 0);
        PlayerScene.Frames(2);
        // The player loses 1 and the 20 hp enemy loses 10. These are the damage values of the two
        // sides' DamageOnCollisionScript.
        Assert.Equal(1f, health.hp);
        Assert.Equal(10f, enemy.hp);
        Object.Destroy(enemy.gameObject);
        // The enemy is removed, and 70 frames let the new invincibility run out so the next hit
        // counts.
        PlayerScene.Frames(70);

        PlayerScene.EnemyShot(player.transform.position, 1f);
        PlayerScene.Frames(1);
        // The last 1 hp is lost and the ship is destroyed. The player manager reports everyone
        // dead and an Explosion effect is spawned.
        Assert.True(player == null);
        Assert.True(PlayerManagerScript.PlayersAreDead);
        Assert.Contains(Object.FindObjectsOfType<SpecialEffectScript>(), e => e.name.StartsWith("Explosion"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StartPausesTheGameThroughGameUIAndResumes()
    {
        PlayerScript player = PlayerScene.Load();
        var pauses = new List<bool>();
        player.OnPause += pauses.Add;
        Engine.PressKey(KeyCode.X);
        // Holding fire for 3 frames puts at least one shot in flight, so First() below has
        // something to return.
        PlayerScene.Frames(3);

        PlayerScene.Hold(KeyCode.P, 1);
        Assert.True(player.IsPaused);
        // Pause sets Time.timeScale to 0 and stops the weapon's attack, although X is still held
        // down.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(player.CurrentWeapon.IsAttacking);
        ShotScript shot = Object.FindObjectsOfType<ShotScript>().First();
        Vector3 shotAt = shot.transform.position;
        Vector3 playerAt = player.transform.position;
        PlayerScene.Hold(KeyCode.RightArrow, 30);
        // With time scale 0, neither the shot nor the ship moves during 30 frames of holding
        // right.
        Assert.Equal(shotAt, shot.transform.position);
        Assert.Equal(playerAt, player.transform.position);

        // A settings page open over the pause panel blocks Start.
        GameUI.instance.BlockPlayerPause = true;
        // While BlockPlayerPause is set, pressing Start neither unpauses nor raises OnPause. That
        // is why the event list ends up with only two entries.
        PlayerScene.Hold(KeyCode.P, 1);
        Assert.True(player.IsPaused);
        GameUI.instance.BlockPlayerPause = false;
        PlayerScene.Hold(KeyCode.P, 1);
        Assert.False(player.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        PlayerScene.Frames(2);
        // Once time scale is back to 1, the same shot moves again, so it was frozen and not
        // destroyed.
        Assert.NotEqual(shotAt, shot.transform.position);
        Assert.Equal(new[] { true, false }, pauses);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ComboGrowsWithCleanWavesAndMultipliesThePoints()
    {
        ScoreScript score = new GameObject("Score").AddComponent<ScoreScript>();
        score.UpgradeScoreBonus = 0.2f;
        score.SetEventMultiplier(1.5f, "Event");
        score.SetBackgroundMultiplier(0.5f, "Nebula");
        score.AddPoints(100);
        // With combo 1 the set multipliers turn 100 points into 180, a factor of 1.8.
        Assert.Equal(180, score.TotalWave);

        // A kill-all wave without miss or damage: +2.
        score.CommitScore(new LevelScore());
        // The combo starts at 1, and a clean kill-all wave adds 2.
        Assert.Equal(3, score.Combo);
        Assert.Equal(180, score.Total);
        Assert.Equal(0, score.TotalWave);
        score.AddPoints(10);
        // The points scale with the combo: 10 points times 1.8 times combo 3 give 54.
        Assert.Equal(54, score.TotalWave);

        // A hit labyrinth, a missed kill-all and cosmetic waves add nothing; a boss adds one.
        score.SetWaveType(ScoreWaveType.Labyrinth);
        score.CommitScore(new LevelScore { damages = 1, hits = 1 });
        score.SetWaveType(ScoreWaveType.KillAll);
        score.CommitScore(new LevelScore { damages = 1, enemiesMissed = 1 });
        score.CommitScore(new LevelScore { waveType = WaveType.Cosmetic });
        Assert.Equal(3, score.Combo);
        score.SetWaveType(ScoreWaveType.Boss);
        // At combo 3 a boss wave adds one even though the ship took 2 damages. The pending 54
        // points are committed, and 180 plus 54 make 234.
        score.CommitScore(new LevelScore { damages = 2 });
        Assert.Equal(4, score.Combo);
        Assert.Equal(234, score.Total);
        score.LoseCombo(10);
        // Losing 10 from combo 4 leaves 1, not a negative value.
        Assert.Equal(1, score.Combo);
    }

    [Fact]
    public void DamageGoesThroughFilterAndSwitchAndKillPassesTheSwitch()
    {
        PlayerScript player = PlayerScene.Load();
        HealthScript health = player.Health;

        // A CanDamage handler rewrites the damage; a zero result is no hit (no invincibility).
        Func<float, GameObject, float> shield = (damage, source) => damage - 1f;
        health.CanDamage += shield;
        PlayerScene.EnemyShot(player.transform.position, 1.5f);
        PlayerScene.Frames(1);
        // 1.5 minus 1 gives 0.5 damage, and 3 hp minus 0.5 leave 2.5.
        Assert.Equal(2.5f, health.hp);
        // 70 frames let the invincibility from that hit end, so the next shot is judged only by
        // the filter.
        PlayerScene.Frames(70);
        PlayerScene.EnemyShot(player.transform.position, 1f);
        PlayerScene.Frames(1);
        Assert.Equal(2.5f, health.hp);
        // 1 minus 1 gives 0, which counts as no hit, so there is no hp loss and no invincibility.
        Assert.False(health.IsInvincible);

        health.CanDamage -= shield;
        health.allowDamages = false;
        PlayerScene.EnemyShot(player.transform.position, 5f);
        PlayerScene.Frames(1);
        Assert.Equal(2.5f, health.hp);
        // Kill ignores allowDamages, which blocked the 5-damage shot just above, and destroys the
        // ship.
        health.Kill(null);
        PlayerScene.Frames(1);
        Assert.True(player == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TargeterPicksTheNearestLiveEnemyAndFlamesBurnIt()
    {
        PlayerScript player = PlayerScene.Load();
        HealthScript far = PlayerScene.Enemy(new Vector3(5f, 0f, 0f), 10f, 0);
        HealthScript near = PlayerScene.Enemy(new Vector3(-2f, 3f, 0f), 10f, 0);
        HealthScript offScreen = PlayerScene.Enemy(new Vector3(-5f, 30f, 0f), 10f, 0);
        // One frame lets the spawned enemies register before the targeter is searched for and
        // queried.
        PlayerScene.Frames(1);
        EnemyTargeter targeter = Object.FindObjectOfType<EnemyTargeter>();
        // From the origin, near at (-2, 3) is about 3.6 away and far at (5, 0) is 5 away.
        // offScreen lies 30 units up.
        Assert.Same(near, targeter.AcquireTarget(player.gameObject));
        near.Kill(null);
        // AcquireTarget is called right after Kill, with no frame in between, so a killed enemy is
        // skipped at once.
        Assert.Same(far, targeter.AcquireTarget(player.gameObject));

        // A flamethrower hit sets the target on fire: it keeps losing health for the burn's duration.
        FlamethrowerShot shot = PlayerScene.FlameShot();
        shot.damage = 1f;
        shot.burnRate = 1f;
        PlayerScene.Spawn(shot.gameObject, far.transform.position);
        PlayerScene.Frames(1);
        // The direct hit takes 1 of the enemy's 10 hp.
        Assert.Equal(9f, far.hp);
        PlayerScene.Frames(70);
        // The burn keeps taking health over the next 70 frames. The range allows for the burn's
        // tick timing.
        Assert.InRange(far.hp, 6.5f, 7f);
        float burnt = far.hp;
        PlayerScene.Frames(30);
        // 30 more frames change nothing, so the burn has ended.
        Assert.Equal(burnt, far.hp);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ShotsReusedFromTheirPoolComeBackWhole()
    {
        PlayerScene.Load();
        // Both pools below use this parent object for their pooled instances.
        var root = new GameObject("Shots");

        // A destructable enemy shot killed by overkill is whole and damageable when reused.
        GameObject mine = PlayerScene.Prefab("Mine", "Enemy");
        mine.AddComponent<SpriteRenderer>();
        mine.AddComponent<CircleCollider2D>().isTrigger = true;
        mine.AddComponent<DamageOnCollisionScript>();
        HealthScript mineHealth = mine.AddComponent<HealthScript>();
        mineHealth.hp = 2f;
        mineHealth.effects = new HealthDamageEffects[0];
        mine.AddComponent<DestructableShotScript>();
        // A pool of size 1 makes every Get return the same instance, which is what Assert.Same
        // checks.
        var mines = new ShotsPool("Mine", 1, mine, root, true);
        mines.Initialize();
        HealthScript first = mines.Get().GetComponent<HealthScript>();
        PlayerScene.Frames(1);
        // 5 damage against 2 hp is overkill. The shot is deactivated back into the pool and not
        // destroyed.
        first.Damage(5f, null, DamageTypes.Fusion);
        Assert.False(first.gameObject.activeSelf);
        HealthScript again = mines.Get().GetComponent<HealthScript>();
        Assert.Same(first, again);
        // The reused mine comes back with its prefab's 2 hp, and the next hit counts normally.
        Assert.Equal(2f, again.hp);
        again.Damage(1f, null, DamageTypes.Fusion);
        Assert.Equal(1f, again.hp);
        again.Kill(null);

        // A bot destroyed in action comes back alive, with its collider and its contact absorbed by the
        // bots upgrade.
        new GameObject("Upgrades").AddComponent<UpgradesListScript>().upgrades.Add(new Upgrade(UpgradeType.WeaponBotsBonus, 1f));
        GameObject bot = PlayerScene.Prefab("Bot", "Player");
        bot.layer = LayerMask.NameToLayer("Bots");
        bot.AddComponent<SpriteRenderer>();
        bot.AddComponent<CircleCollider2D>();
        bot.AddComponent<Rigidbody2D>();
        bot.AddComponent<SimpleAnimator>();
        HealthScript botHealth = bot.AddComponent<HealthScript>();
        botHealth.hp = 3f;
        botHealth.effects = new HealthDamageEffects[0];
        bot.AddComponent<BotsShot>();
        bot.AddComponent<BotsDamageOnCollisionScript>();
        var bots = new ShotsPool("Bot", 1, bot, root, true);
        bots.Initialize();
        HealthScript enemy = PlayerScene.Enemy(new Vector3(8f, 4f, 0f), 1f, 0);
        // Two lives check that a bot destroyed in action comes back from the pool whole: full hp,
        // an enabled collider and zero contact damage.
        for (int life = 0; life < 2; life++)
        {
            BotsShot shot = bots.Get().GetComponent<BotsShot>();
            PlayerScene.Frames(1);
            HealthScript h = shot.GetComponent<HealthScript>();
            Assert.Equal(4f, h.hp);
            Assert.True(h.GetComponent<Collider2D>().enabled);
            Assert.Equal(0f, shot.GetComponent<BotsDamageOnCollisionScript>().GetDamages(enemy.gameObject));
            PlayerScene.Frames(40);
            // 40 frames into its life, 10 damage against 4 hp deactivates the bot back into the
            // pool.
            h.Damage(10f, null, DamageTypes.Fusion);
            Assert.False(shot.gameObject.activeSelf);
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ReflectorShieldSendsBackAShotOfAnyDamage()
    {
        PlayerScript player = PlayerScene.Load(WeaponEnum.Shield, () =>
        {
            GameObject prefab = PlayerScene.Prefab("Reflector", "Player");
            ReflectorShieldWeapon weapon = prefab.AddComponent<ReflectorShieldWeapon>();
            weapon.weapon = WeaponEnum.Shield;
            weapon.weaponClass = WeaponClass.Shield;
            // The shield bubble is a child of the weapon prefab. It needs a trigger collider to
            // catch enemy shots and a reflector that points back to its weapon.
            GameObject shield = weapon.shieldEffect = PlayerScene.Prefab("Bubble", "Player", prefab);
            shield.AddComponent<SpriteRenderer>();
            PlayerScene.Animator(shield, "on", "off", "hit");
            shield.AddComponent<CircleCollider2D>().isTrigger = true;
            ReflectorShieldScript reflector = shield.AddComponent<ReflectorShieldScript>();
            reflector.parent = weapon;
            GameObject bullet = PlayerScene.Prefab("Reflected", "Untagged");
            bullet.AddComponent<ShotScript>();
            bullet.AddComponent<MoveScript>();
            // The three reflected-bullet prefabs are the same object, so the one reflected shot
            // below can be found by its name.
            reflector.bullet1Prefab = reflector.bullet2Prefab = reflector.bullet3Prefab = bullet;
            Object.FindObjectOfType<WeaponBank>().sources.Add(weapon);
        });
        PlayerScene.Hold(KeyCode.C, 1);
        Engine.PressKey(KeyCode.X);
        // Two frames of holding fire after swapping to the shield raise the bubble before its
        // position is read.
        PlayerScene.Frames(2);

        // A shot of 1.5 damage (between the prefabs' 1 and 2) comes back as a player shot along the shield's direction.
        Vector3 at = player.GetComponentInChildren<ReflectorShieldScript>().transform.position;
        ShotScript shot = PlayerScene.EnemyShot(at, 1.5f);
        shot.canBeReflected = true;
        PlayerScene.Frames(1);
        // The shot caught by the shield may be destroyed or only deactivated, and both count as
        // absorbed.
        Assert.True(shot == null || !shot.gameObject.activeSelf);
        ShotScript reflected = Object.FindObjectsOfType<ShotScript>().Single(s => s.name.StartsWith("Reflected"));
        Assert.Equal("Player", reflected.tag);
        // The reflected shot is tagged Player and moves along (1, 0).
        Assert.Equal(new Vector2(1f, 0f), reflected.GetComponent<MoveScript>().direction);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BotAttackLoopFollowsPauseTargetsAndDeath()
    {
        PlayerScene.Load();
        GameObject prefab = PlayerScene.Prefab("Bot", "Player");
        prefab.layer = LayerMask.NameToLayer("Bots");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<CircleCollider2D>();
        prefab.AddComponent<Rigidbody2D>();
        PlayerScene.Animator(prefab, "load", "attack", "unload");
        HealthScript botHealth = prefab.AddComponent<HealthScript>();
        botHealth.hp = 3f;
        botHealth.effects = new HealthDamageEffects[0];
        BotsShot bot = prefab.AddComponent<BotsShot>();
        // The bot fires from its own root, using the SMG's shot prefab as fragments. The search
        // effect is off, so only the attack loop and stop sounds are in play.
        bot.weaponPosition = prefab;
        bot.fragPrefab = WeaponBank.GetWeapon(WeaponEnum.SMG).GetComponentInChildren<LauncherScript>().shotPrefab;
        bot.playSearchEffect = false;
        bot.soundLoopAttack = SoundsList.RaygunModule;
        bot.soundStopAttack = SoundsList.WeaponDrillerHit;
        var bots = new ShotsPool("Bot", 1, prefab, new GameObject("Shots"), true);
        bots.Initialize();
        bot = bots.Get().GetComponent<BotsShot>();
        // The loop counts as playing if any of the bot's one-shot emitters reports PLAYING. stops
        // counts how many times the stop event was fired through the studio system.
        Func<bool> looping = () => bot.GetComponents<FMODOneShotEventEmitter>().Any(e =>
        {
            e.evt.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            return state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
        });
        Func<int> stops = () => FMOD_StudioSystem.instance.OneShots.Count(s => s.Key == "event:/" + SoundsList.WeaponDrillerHit);

        HealthScript enemy = PlayerScene.Enemy(new Vector3(4f, 0f, 0f), 1000f, 0);
        PlayerScene.Frames(20);
        Assert.True(looping());

        // Paused, the loop stops; resumed, it plays again and is the one that later stops.
        PlayerScene.Hold(KeyCode.P, 60);
        Assert.False(looping());
        PlayerScene.Hold(KeyCode.P, 1);
        Assert.True(looping());

        // Its target gone, the loop stops once, however many empty searches follow; a new target starts it again.
        enemy.Kill(null);
        PlayerScene.Frames(60);
        Assert.False(looping());
        // After the target dies, 60 frames of empty searches fire the stop sound only once.
        Assert.Equal(1, stops());
        PlayerScene.Enemy(new Vector3(4f, 0f, 0f), 1000f, 0);
        PlayerScene.Frames(30);
        Assert.True(looping());

        // Destroyed in action, it leaves no loop behind.
        bot.GetComponent<HealthScript>().Damage(10f, null, DamageTypes.Fusion);
        Assert.False(bot.gameObject.activeSelf);
        Assert.False(looping());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DrillImpactEndsWithItsContact()
    {
        PlayerScene.Load();
        HealthScript enemy = PlayerScene.Enemy(new Vector3(2f, 0f, 0f), 100f, 0);
        GameObject prefab = PlayerScene.Prefab("Vrille", "Player");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<CircleCollider2D>().isTrigger = true;
        SimpleAnimator animator = PlayerScene.Animator(prefab, "impact");
        // The impact clip has 30 frames. The loaded default clip has 6 frames at 30 fps, so the
        // two animations can be told apart by name.
        animator.clips[0].frames = new Sprite[30];
        animator.defaultAnimation = new SimpleAnimation { name = "loaded", frames = new Sprite[6], frameRate = 30f };
        VrilleShot vrille = prefab.AddComponent<VrilleShot>();
        vrille.damage = 1f;
        // The drill has destroyOnHit off and a 10 s life, so it survives the hit and can go back
        // to its loaded animation.
        vrille.destroyOnHit = false;
        vrille.timeToLiveInSeconds = 10f;
        animator = PlayerScene.Spawn(prefab, new Vector3(0f, 3f, 0f)).GetComponent<SimpleAnimator>();
        PlayerScene.Frames(1);

        // A hit plays the impact; the contact over (0.2 s), the drill is back on its loaded animation.
        animator.transform.position = enemy.transform.position;
        PlayerScene.Frames(1);
        Assert.Equal(99f, enemy.hp);
        Assert.Equal("impact", animator.Current.name);
        Object.Destroy(enemy.gameObject);
        // 15 frames are 0.25 s, longer than the 0.2 s after the contact ends, and the drill is
        // back on loaded.
        PlayerScene.Frames(15);
        Assert.Equal("loaded", animator.Current.name);
        Assert.Empty(Engine.Exceptions);
    }
}
