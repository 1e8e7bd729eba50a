/*
 * Builds boss prefabs with EnemyBuilder, fights each one in LevelScene and steps engine frames to
 * check its phases, parts, music parameters, sounds and saved victories. Phase changes come from
 * time, parts killed, random chance or BulletML triggers, and the tests wait for each with
 * LevelScene.Until or a fixed count of PlayerScene.Frames. Small helpers read the music emitter's
 * parameters, count one-shot sounds, find a component by name prefix and build trigger patterns
 * and child spots. The constructor resets the engine before every test.
 */
using System.Collections.Generic;
using System.Linq;
using Fenrirex;
using Fenrirex.BulletML;
using Fenrirex.Steredenn;
using UnityEngine;
using Xunit;
using static EnemyBuilder;
using Mode = Fenrirex.Steredenn.CombatPhaseChangeMode;
using Object = UnityEngine.Object;

/// <summary>
/// Bosses in the Game scene (LevelScene, with the game music): a level whose only wave is the boss, built as its prefab
/// (EnemyBuilder.Boss and Part).
/// </summary>
public class BossTests
{
    /// <summary>
    /// BulletML whose top action only waits 999 frames and fires nothing, so a part given it adds
    /// no bullets, and its bullet source can still be checked by reference with Assert.Same.
    /// </summary>
    static readonly TextAsset Pattern = new TextAsset(@"<bulletml><action label=""top""><wait>999</wait></action></bulletml>");

    public BossTests()
    {
        Engine.Reset();
    }

    static float Music(string parameter)
    {
        // Reads the value kept under the field named parameters of the music emitter's event
        // through LanguageAndSoundTests.Kept; a parameter that was never set throws
        // KeyNotFoundException from the dictionary indexer.
        var evt = MusicPlayer.instance.GetComponent<FMODOneShotEventEmitter>().evt;
        return LanguageAndSoundTests.Kept<Dictionary<string, float>>(evt, "parameters")[parameter];
    }

    static int OneShots(string sound)
    {
        // Counts the one-shot entries whose key is event:/ followed by the name, so callers pass
        // bare SoundsList names.
        return FMOD_StudioSystem.instance.OneShots.Count(s => s.Key == "event:/" + sound);
    }

    static T Find<T>(string name) where T : Component
    {
        // Single throws unless exactly one component of type T has a name starting with the
        // prefix, so names in one fight must not be prefixes of each other: Module1 and Module2
        // work, Module and Module2 would not.
        return Object.FindObjectsOfType<T>().Single(c => c.name.StartsWith(name));
    }

    [Fact]
    public void ABossArrivesPlaysItsPhasesLosesItsPartsToTheShipAndDiesSaved()
    {
        // Three phases: p1 changes to p2 after a time of 1, p2 changes to p3 once parts are
        // killed, and p3 has no change, so the boss stays in it until it dies.
        BossScript prefab = Boss<BossScript>(ShipEnum.Frigate, new Vector3(10f, 0f), 4f,
            new[] { Phase("p1", Change(Mode.Time, "p2", 1f)), Phase("p2", Change(Mode.PartsKilled, "p3")), Phase("p3") }, Point(-5f, 0f, 999f));
        // The boss collider is off in p1 and p2, so fire can only reach the boss in p3; the
        // asserts expect it disabled at first and enabled once the nose is dead.
        prefab.phases[0].colliderEnabled = prefab.phases[1].colliderEnabled = false;
        // The asserts expect the nose active with its collider off in p1, then in p2 with its
        // collider on and Pattern in its bullet source.
        Part<BossPartScript>(prefab, "Nose", new Vector2(0.5f, 0f), 3f, React("p1", false), React("p2", true, null, Pattern));
        // The wing plays its open animation in p1 and reacts to p3 but not to p2.
        Part<BossPartScript>(prefab, "Wing", new Vector2(0f, 2f), 3f, React("p1", true, "open"), React("p3"));

        BossScript boss = LevelScene.Fight(prefab);
        BossPartScript nose = Find<BossPartScript>("Nose"), wing = Find<BossPartScript>("Wing");
        WarningWidget warning = GameUI.instance.warningPanel;
        // Sixty frames pass before the warning text, the music parameters and the save are read.
        PlayerScene.Frames(60);
        Assert.Equal(new[] { "FRIGATE", "MK-I", "Quick, sharp and bristling with guns" }, new[] { warning.h1.text, warning.h2.text, warning.h3.text });
        Assert.Equal(1f, Music("boss"));
        Assert.Equal(1f, Music("state"));
        // The encounter for (Frigate, 1) is expected in the save already, while the generator's
        // progression still shows it undefeated.
        Assert.True(GameSaveHandler.Save.unlocks.IsBossEncountered(ShipEnum.Frigate, 1));
        Assert.False(LevelScene.Generator.Progression.Get(ShipEnum.Frigate, 1).defeated);
        Assert.True(nose.IsActive && wing.IsActive);
        Assert.False(nose.Collider2D.enabled || boss.Collider2D.enabled);
        Assert.Equal("open", wing.GetComponent<SimpleAnimator>().Current.name);

        // p2 after a second: the wing goes, the nose opens and fires its pattern.
        Engine.PressKey(KeyCode.X);
        Assert.True(LevelScene.Until(() => !wing.IsActive, 60));
        // Still at its full 3 hp: fire during p1 did not hurt the nose while its collider was off.
        Assert.Equal(3f, nose.Health.hp);
        Assert.True(nose.Collider2D.enabled);
        // Assert.Same compares references, so the part must use the very Pattern asset given in
        // its p2 reaction.
        Assert.Same(Pattern, nose.GetComponentInChildren<BulletSourceScript>().xmlFile);

        // The ship's shots kill the nose: p3 brings the wing back and opens the boss, which dies.
        Assert.True(LevelScene.Until(() => wing.IsActive, 180));
        // Expected at exactly 0 hp after the killing shot, not below it.
        Assert.Equal(0f, nose.Health.hp);
        Assert.True(boss.Collider2D.enabled);
        bool obliterated = false;
        // Subscribed only now, so the flag records an obliteration after this point; the asserts
        // below expect it only once the boss object is gone.
        boss.OnObliteration += () => obliterated = true;
        Assert.True(LevelScene.Until(() => boss.Health.hp <= 0f, 180));
        Engine.ReleaseKey(KeyCode.X);
        // Thirty frames after hp reaches 0 the boss is dying but not gone: explosion sounds have
        // played, BossDestroyed and obliteration have not, and the music is at speed 2 with a
        // transition.
        PlayerScene.Frames(30);
        Assert.False(wing.IsActive);
        Assert.Equal(2f, Music("speed"));
        Assert.Equal(1f, Music("transition"));
        Assert.True(OneShots(SoundsList.BossExplosion) > 0);
        Assert.Equal(0, OneShots(SoundsList.BossDestroyed));
        Assert.False(obliterated);
        Assert.True(LevelScene.Until(() => boss == null, 300));
        Assert.True(obliterated);
        Assert.Equal(1, OneShots(SoundsList.BossDestroyed));
        // One victory counted for the Frigate, then the generator's run is expected to reach 2
        // within 60 frames.
        Assert.Equal(1, GameSaveHandler.Save.unlocks.bosses.Single(b => b.ship == ShipEnum.Frigate).victories);
        Assert.True(LevelScene.Generator.Progression.Get(ShipEnum.Frigate, 1).defeated);
        Assert.True(LevelScene.Until(() => LevelScene.Generator.Run == 2, 60));
        // Loading again reads the save file back, so the same victory count proves it was written,
        // not only held in memory.
        GameSaveHandler.LoadSave();
        Assert.True(LevelScene.Until(() => GameSaveHandler.IsReady, 60));
        Assert.Equal(1, GameSaveHandler.Save.unlocks.bosses.Single(b => b.ship == ShipEnum.Frigate).victories);
        // The test also requires Engine.Exceptions to be empty at the end.
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A pattern that raises the triggers half a second apart, then waits.</summary>
    static TextAsset Triggers(params string[] triggers)
    {
        // For ("a", "b") the action is
        // <trigger>a</trigger><wait>30</wait><trigger>b</trigger><wait>30</wait><wait>9999</wait>,
        // so each trigger comes 30 frames after the one before and the last long wait holds the
        // pattern. Names go in unescaped, so they must be plain XML text.
        string steps = string.Concat(triggers.Select(t => "<trigger>" + t + "</trigger><wait>30</wait>"));
        return new TextAsset(@"<bulletml><action label=""top"">" + steps + "<wait>9999</wait></action></bulletml>");
    }

    static Transform Spot(BossScript boss, string name, Vector2 local)
    {
        // Made under the boss's object, passed as the third argument, and then placed by
        // localPosition, so the offset is taken from its parent.
        Transform spot = PlayerScene.Prefab(name, "Enemy", boss.gameObject).transform;
        spot.localPosition = local;
        return spot;
    }

    [Fact]
    public void ABattleshipDiesWithAnyOfItsParts()
    {
        // One phase and one part: killing the turret alone must drop the battleship to 0 hp.
        var prefab = Boss<BattleshipBossScript>(ShipEnum.Battleship, new Vector3(10f, 0f), 50f, new[] { Phase("p1") }, Point(-5f, 0f, 999f));
        Part<BossPartScript>(prefab, "Turret", new Vector2(-1f, 1f), 3f, React("p1"));
        BossScript boss = LevelScene.Fight(prefab);
        PlayerScene.Frames(2);
        // Two frames are enough for the music's boss value to read 5 for the battleship.
        Assert.Equal(5f, Music("boss"));

        Find<BossPartScript>("Turret").Health.Kill(null);
        Assert.Equal(0f, boss.Health.hp);
        Assert.True(LevelScene.Until(() => boss == null, 300));
        Assert.Equal(1, GameSaveHandler.Save.unlocks.bosses.Single(b => b.ship == ShipEnum.Battleship).victories);
    }

    [Fact]
    public void ACarrierKeepsItsFightersUnderItsCapLaunchesItsDestroyerOnCueAndFiresItsShockwave()
    {
        var prefab = Boss<CarrierBossScript>(ShipEnum.Carrier, new Vector3(10f, 0f), 50f, new[] { Phase("p1") }, Point(-5f, 0f, 999f, false, true));
        // The pattern raises spawndestroyer, then shockwave_fire 30 frames later; the test waits
        // for the destroyer first and the shockwave sound next.
        prefab.phases[0].bulletmlPattern = Triggers("spawndestroyer", "shockwave_fire");
        prefab.maxFighters = 1;
        prefab.weapon = Spot(prefab, "Weapon", Vector2.zero).gameObject.AddComponent<BulletSourceScript>();
        prefab.weaponLocation1 = Spot(prefab, "Location1", new Vector2(-1f, 0f)).gameObject;
        prefab.weaponLocation2 = Spot(prefab, "Location2", new Vector2(-1f, 1f)).gameObject;
        foreach (ShipEnum ship in new[] { ShipEnum.CarrierFighter, ShipEnum.Destroyer })
        {
            // One launcher per ship type, named after its ShipEnum value; the CarrierFighter one
            // is later found by that name as the fighter bay.
            CarrierLauncherScript launcher = Spot(prefab, ship.ToString(), new Vector2(0f, -1f)).gameObject.AddComponent<CarrierLauncherScript>();
            launcher.enemyType = ship;
            launcher.fighterWaitTime = launcher.fighterReloadTime = 0.3f;
        }
        // The shot the shocker fires: a ShotScript prefab named Shockwave, looked up by that
        // prefix after the shockwave sound.
        GameObject wave = PlayerScene.Prefab("Shockwave", "Enemy");
        wave.AddComponent<SpriteRenderer>();
        wave.AddComponent<ShotScript>();
        CarrierBossShocker shocker = Spot(prefab, "Shocker", Vector2.zero).gameObject.AddComponent<CarrierBossShocker>();
        shocker.shotPrefab = wave;

        // Fighter prefab tagged CarrierFighter by its EnemyType; its HealthScript gets an empty
        // effects array and its MoveScript a speed of 0.2.
        GameObject fighter = PlayerScene.Prefab("Fighter", "Enemy");
        fighter.AddComponent<SpriteRenderer>();
        fighter.AddComponent<SimpleAnimator>();
        fighter.AddComponent<BoxCollider2D>();
        fighter.AddComponent<MoveScript>().speed = 0.2f;
        fighter.AddComponent<HealthScript>().effects = new HealthDamageEffects[0];
        fighter.AddComponent<CarrierFighterScript>();
        fighter.AddComponent<EnemyType>().shipType = ShipEnum.CarrierFighter;
        EnemyType pirate = PathEnemy<PirateDestroyerScript>("Pirate", Vector3.zero, 5f, 2f, null, Point(0f, 0f)).gameObject.AddComponent<EnemyType>();
        pirate.shipType = ShipEnum.Destroyer;

        // The lambda, handed to Fight with run 1, adds both EnemyType prefabs to the sources of
        // the EnemiesPrefabsBank it finds.
        BossScript boss = LevelScene.Fight(prefab, 1, () => Object.FindObjectOfType<EnemiesPrefabsBank>().sources.AddRange(new[] { fighter.GetComponent<EnemyType>(), pirate }));
        CarrierLauncherScript bay = Find<CarrierLauncherScript>("CarrierFighter");

        // The destroyer comes out on its cue and flies its launcher's path; the shockwave fires on the next.
        Assert.True(LevelScene.Until(() => Object.FindObjectOfType<PirateDestroyerScript>()?.Behaviour.enabled == true, 240));
        // Three points, not the single Point the pirate prefab was built with.
        Assert.Equal(3, Object.FindObjectOfType<PirateDestroyerScript>().Behaviour.behavior.points.Count);
        Assert.True(LevelScene.Until(() => OneShots(SoundsList.CarrierBossShockwave) == 1, 60));
        Assert.Contains(Object.FindObjectsOfType<ShotScript>(), s => s.name.StartsWith("Shockwave"));

        // At the cap the bay stops (launching the ship it holds), and starts again once the fighters are shot down.
        PlayerScene.Frames(240);
        CarrierFighterScript[] fighters = Object.FindObjectsOfType<CarrierFighterScript>();
        // With a cap of one, that leaves one or two fighters.
        Assert.InRange(fighters.Length, 1, 2);
        Assert.False(bay.enabled);
        PlayerScene.Frames(120);
        // No fighter may appear or vanish during 120 more frames while the bay is off.
        Assert.Equal(fighters.Length, Object.FindObjectsOfType<CarrierFighterScript>().Length);
        foreach (CarrierFighterScript f in fighters)
        {
            f.GetComponent<HealthScript>().Kill(null);
        }
        // A fighter that was not in the first set shows the bay launched again after the old ones
        // were killed.
        Assert.True(LevelScene.Until(() => Object.FindObjectsOfType<CarrierFighterScript>().Any(f => !fighters.Contains(f)), 120));

        // Under the cap again, a stopspawn keeps the bay off until a spawnfighters.
        PlayerScene.Frames(120);
        foreach (CarrierFighterScript f in Object.FindObjectsOfType<CarrierFighterScript>())
        {
            f.GetComponent<HealthScript>().Kill(null);
        }
        // Trigger is called on the boss with a null first argument; the bay must then stay off for
        // 60 frames although the fighters were just killed.
        boss.Trigger(null, "stopspawn");
        PlayerScene.Frames(60);
        Assert.False(bay.enabled);
        boss.Trigger(null, "spawnfighters");
        Assert.True(LevelScene.Until(() => bay.enabled, 60));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ANakedCruiserBlowsUpThePartsThatDoNotReactAndShowsItsLastPart()
    {
        // p1 lasts 0.5, naked lasts 2.5, then p3 holds for good.
        var prefab = Boss<CruiserBossScript>(ShipEnum.Cruiser, new Vector3(10f, 0f), 50f,
            new[] { Phase("p1", Change(Mode.Time, "naked", 0.5f)), Phase("naked", Change(Mode.Time, "p3", 2.5f)), Phase("p3") }, Point(-5f, 0f, 999f));
        // The plate reacts to p1 and p3 but not to naked, so it is the part naked should blow up.
        Part<CruiserPartScript>(prefab, "Plate", new Vector2(-1f, 1f), 5f, React("p1"), React("p3"));
        // The core reacts from naked on; its p3 reaction is given false, and the last assert
        // expects its collider off there.
        Part<CruiserLastPartScript>(prefab, "Core", new Vector2(-1f, -1f), 5f, React("naked"), React("p3", false));
        LevelScene.Fight(prefab);
        BossPartScript plate = Find<BossPartScript>("Plate"), core = Find<BossPartScript>("Core");
        Assert.False(core.SpriteRenderer.enabled);

        Assert.True(LevelScene.Until(() => core.SpriteRenderer.enabled, 60));
        Assert.True(core.IsActive);
        // The plate must reach 0 hp within 130 frames of the core showing, and its collider is off
        // afterwards.
        Assert.True(LevelScene.Until(() => plate.Health.hp <= 0f, 130));
        Assert.False(plate.Collider2D.enabled);

        // Killed to exactly 0 hp, the plate stays dead in p3 though it reacts to it.
        Assert.True(LevelScene.Until(() => !core.Collider2D.enabled, 200));
        Assert.False(plate.Collider2D.enabled);
    }

    [Fact]
    public void ADestroyerLoopsItsLaserAndSwapsItsColliderOnCue()
    {
        var prefab = Boss<DestroyerMK2BossScript>(ShipEnum.Destroyer, new Vector3(10f, 0f), 50f, new[] { Phase("p1") }, Point(-5f, 0f, 999f, false, true));
        // load_trigger, laser and unload_trigger come 30 frames apart, and the waits below check
        // them in that order.
        prefab.phases[0].bulletmlPattern = Triggers("load_trigger", "laser", "unload_trigger");
        // Mark 2 is expected as MK-II on the warning panel and as 2 in the music's boss value.
        prefab.markNumber = 2;
        prefab.soundLaserLoop = SoundsList.DestroyerAttackLoop;
        prefab.weapon = Spot(prefab, "Weapon", Vector2.zero).gameObject;
        prefab.laserPosition = Spot(prefab, "Laser", new Vector2(-2f, 0f));
        prefab.loadedWeaponPosition = Spot(prefab, "Loaded", new Vector2(-1f, 0f));
        prefab.unloadedWeaponPosition = Spot(prefab, "Unloaded", new Vector2(1f, 0f));
        // Each collider sits on its own weapon spot; the asserts expect exactly one enabled at a
        // time, loaded after load_trigger and unloaded after unload_trigger.
        prefab.loadedCollider = prefab.loadedWeaponPosition.gameObject.AddComponent<BoxCollider2D>();
        prefab.unloadedCollider = prefab.unloadedWeaponPosition.gameObject.AddComponent<BoxCollider2D>();
        var boss = (DestroyerMK2BossScript)LevelScene.Fight(prefab);
        PlayerScene.Frames(30);
        Assert.Equal("MK-II", GameUI.instance.warningPanel.h2.text);
        Assert.Equal(2f, Music("boss"));

        Assert.True(LevelScene.Until(() => boss.loadedCollider.enabled, 180));
        Assert.False(boss.unloadedCollider.enabled);
        // Assert.Equal compares Vector3 through Equals, which in the stub is exact rather than the
        // == tolerance, so the weapon must sit exactly on the spot's position.
        Assert.Equal(boss.loadedWeaponPosition.position, boss.weapon.transform.position);
        // The loop is expected as an FMODOneShotEventEmitter added to the boss on the laser cue,
        // with the weapon then at the laser spot.
        Assert.True(LevelScene.Until(() => boss.GetComponent<FMODOneShotEventEmitter>() != null, 60));
        Assert.Equal(boss.laserPosition.position, boss.weapon.transform.position);
        Assert.True(LevelScene.Until(() => boss.unloadedCollider.enabled, 60));
        Assert.False(boss.loadedCollider.enabled);

        // The loop plays until the destroyer dies.
        Assert.NotNull(boss.GetComponent<FMODOneShotEventEmitter>());
        boss.Health.Kill(null);
        // One frame after the kill the emitter must be gone.
        PlayerScene.Frames(1);
        Assert.Null(boss.GetComponent<FMODOneShotEventEmitter>());
    }

    [Fact]
    public void TheMothershipLocksAndRumblesInP1ThenHandsOverToTheFinalBossWhichGoesToP4WithoutModules()
    {
        // Only p1 has a change, to p2 after 1; the later handover to the final boss is not driven
        // by a Change given here.
        var prefab = Boss<MothershipBossScript>(ShipEnum.Mothership, new Vector3(10f, 0f), 20f,
            new[] { Phase("p1", Change(Mode.Time, "p2", 1f)), Phase("p2"), Phase("final") }, Point(-5f, 0f, 999f));
        Part<MothershipPartScript>(prefab, "Cannon", new Vector2(-1f, 2f), 5f, React("p1"), React("p2"));
        // Four blocker start spots, above and below the mothership at 3 and 4 units.
        prefab.blockersStartPositions = new[] { Spot(prefab, "B1", new Vector2(0f, 3f)), Spot(prefab, "B2", new Vector2(0f, -3f)), Spot(prefab, "B3", new Vector2(0f, 4f)), Spot(prefab, "B4", new Vector2(0f, -4f)) };
        // The final boss prefab has its collider off in p1 and two modules that react only to p1.
        var final = Boss<FinalBossScript>(ShipEnum.MiniMother, Vector3.zero, 200f, new[] { Phase("p1"), Phase("p4") }, Point(0f, 0f, 999f));
        final.phases[0].colliderEnabled = false;
        final.healthEffectPosition = Spot(final, "Health", Vector2.zero);
        Part<FinalBossModuleScript>(final, "Module1", Vector2.zero, 2f, React("p1"));
        Part<FinalBossModuleScript>(final, "Module2", Vector2.zero, 2f, React("p1"));
        prefab.finalBossPrefab = final.gameObject;

        // Run 2: each phase raises the blockers nearest the ship, two bullets each flying back.
        var mother = (MothershipBossScript)LevelScene.Fight(prefab, 2);
        PlayerScene.Frames(6);
        // Only bullets more than a unit left of the mothership are counted, so anything still at
        // it is left out; six are expected after six frames.
        Assert.Equal(6, Object.FindObjectsOfType<BulletScript>().Count(b => b.transform.position.x < mother.transform.position.x - 1f));
        Assert.True(PlayerScene.Player.ControlsLocked);

        // p1 rumbles only within 6 units of the ship.
        Vector3 view = UnityEngine.Camera.main.transform.position;
        PlayerScene.Frames(10);
        Assert.Equal(view, UnityEngine.Camera.main.transform.position);
        PlayerScene.Player.transform.position = mother.transform.position + new Vector3(-2f, 0f);
        PlayerScene.Frames(1);
        Assert.NotEqual(view, UnityEngine.Camera.main.transform.position);
        PlayerScene.Player.transform.position = new Vector3(-5f, 0f);

        // p2 frees the ship; its shots take the mothership to 5 hp, where "final" ends it.
        Assert.True(LevelScene.Until(() => !PlayerScene.Player.ControlsLocked, 60));
        Engine.PressKey(KeyCode.X);
        // Held fire must bring the mothership to 6 hp or lower; ten more frames of fire then leave
        // it at exactly 6, so its health is expected to stop there.
        Assert.True(LevelScene.Until(() => mother.Health.hp <= 6f, 300));
        PlayerScene.Frames(10);
        Engine.ReleaseKey(KeyCode.X);
        Assert.Equal(6f, mother.Health.hp);
        FinalBossScript boss = null;
        // The assignment inside the lambda keeps the FinalBossScript found on the frame the wait
        // ends, for the asserts below.
        Assert.True(LevelScene.Until(() => (boss = Object.FindObjectOfType<FinalBossScript>()) != null, 600));
        // The mothership is deactivated, not destroyed, while the final boss fights, and its
        // victory is already in the save.
        Assert.False(mother.gameObject.activeSelf);
        Assert.Equal(1, GameSaveHandler.Save.unlocks.bosses.Single(b => b.ship == ShipEnum.Mothership).victories);

        // The final boss plays white noise; its modules regroup, then with none left it drops to 85 hp in p4.
        PlayerScene.Frames(30);
        Assert.Equal("???", GameUI.instance.warningPanel.h1.text);
        // whiteNoise is a non-public static field read by reflection; if it were renamed, GetField
        // would return null and this line would throw.
        Assert.True((bool)typeof(MusicPlayer).GetField("whiteNoise", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
        Find<FinalBossModuleScript>("Module1").Health.Kill(null);
        PlayerScene.Frames(1);
        // The boss collider must stay off while a module remains.
        Assert.Equal(0, Find<FinalBossModuleScript>("Module2").index);
        Assert.False(boss.Collider2D.enabled);
        Find<FinalBossModuleScript>("Module2").Health.Kill(null);
        Assert.Equal(85f, boss.Health.hp);
        Assert.True(boss.Collider2D.enabled);

        // Its obliteration takes the hidden mothership away.
        boss.Health.Kill(null);
        Assert.True(LevelScene.Until(() => mother == null, 300));
        // White noise is expected off again once the final boss is gone.
        Assert.False((bool)typeof(MusicPlayer).GetField("whiteNoise", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>With the first of several matches taken, a random change at 0 leaves the timed one, at 1 wins.</summary>
    [Theory]
    [InlineData(0f, "Late")]
    [InlineData(1f, "Soon")]
    public void ARandomChangeGoesByItsProbabilityAndTheFirstOfSeveralMatchesWins(float probability, string shown)
    {
        // Both changes of p1 can match after 0.5: a Random change to soon with the given
        // probability, listed first, then a Time change to late.
        var prefab = Boss<BossScript>(ShipEnum.Bomber, new Vector3(10f, 0f), 50f,
            new[] { Phase("p1", Change(Mode.Random, "soon", 0.5f, probability), Change(Mode.Time, "late", 0.5f)), Phase("soon"), Phase("late") }, Point(-5f, 0f, 999f));
        // At probability 0 the random change never happens, so the timed one shows the Late part;
        // at 1 it is taken, so Soon shows.
        prefab.phases[0].randomChangeIfMultipleMatch = false;
        Part<BossPartScript>(prefab, "Soon", new Vector2(-1f, 1f), 5f, React("soon"));
        Part<BossPartScript>(prefab, "Late", new Vector2(-1f, -1f), 5f, React("late"));
        LevelScene.Fight(prefab);
        Assert.False(Find<BossPartScript>(shown).IsActive);
        PlayerScene.Frames(40);
        Assert.True(Find<BossPartScript>(shown).IsActive);
        // Exactly one part may be active after the change.
        Assert.Single(Object.FindObjectsOfType<BossPartScript>(), p => p.IsActive);
    }

    [Fact]
    public void BeforeAMovingPhaseThePartsOfBothStayWithoutBulletsWhileTheBossMoves()
    {
        var prefab = Boss<BossScript>(ShipEnum.Bomber, new Vector3(10f, 0f), 50f,
            new[] { Phase("p1", Change(Mode.Time, "p2", 0.5f)), Phase("p2") }, Point(-5f, 0f, 999f));
        // p2 is entered by first moving the boss to (3, 1) at speed 2, then following its own
        // single point.
        prefab.phases[1].moveBeforeChange = true;
        prefab.phases[1].positionExpected = new Vector2(3f, 1f);
        prefab.phases[1].moveSpeedDuringChange = 2f;
        prefab.phases[1].behavior = new EntityBehavior { points = new List<PatternPoint> { Point(0f, 0f, 999f, false, true) } };
        // Both reacts to p1 and p2 with the waiting Pattern, First only to p1, so First goes when
        // p1 ends while Both stays.
        Part<BossPartScript>(prefab, "Both", new Vector2(-1f, 1f), 5f, React("p1", true, null, Pattern), React("p2", true, null, Pattern));
        Part<BossPartScript>(prefab, "First", new Vector2(-1f, -1f), 5f, React("p1"));
        BossScript boss = LevelScene.Fight(prefab);
        BossPartScript both = Find<BossPartScript>("Both"), first = Find<BossPartScript>("First");

        Assert.True(LevelScene.Until(() => !first.IsActive, 60));
        Assert.True(both.IsActive);
        Assert.False(both.GetComponentInChildren<BulletSourceScript>().enabled);
        Assert.NotEqual(new Vector3(3f, 1f), boss.transform.position);
        Assert.True(LevelScene.Until(() => both.GetComponentInChildren<BulletSourceScript>().enabled, 300));
        // An exact check, since Assert.Equal uses the Vector3 stub's exact Equals.
        Assert.Equal(new Vector3(3f, 1f), boss.transform.position);
    }

    [Theory]
    [InlineData(1, "I")]
    [InlineData(4, "IV")]
    [InlineData(9, "IX")]
    [InlineData(14, "XIV")]
    public void MarksReadAsRomanNumerals(int mark, string roman)
    {
        // Marks map to Roman numerals as in the cases above: 4 gives IV, 9 gives IX and 14 gives
        // XIV.
        Assert.Equal(roman, BossScript.ConvertMark(mark));
    }
}
