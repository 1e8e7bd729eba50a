/*
 * Plays whole runs in the Game scene through LevelScene and PlayerScene, checking frame by frame
 * what the level generator, waves, scoring, saving and backdrops do. Enemies are built with
 * EnemyBuilder's PathEnemy and Point, waves and bosses are passed to LevelScene.Load, and
 * LevelScene.Until runs frames until a condition holds or a frame limit passes. PickOffered,
 * CurrentWave and WavesUntil are shared steps: taking an upgrade after a boss, finding the running
 * wave, and recording wave names in the order they start. Each test begins on a reset engine, and
 * DailyrunService's static clock is restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenrirex;
using Fenrirex.BulletML;
using Fenrirex.Steredenn;
using UnityEngine;
using Xunit;
using static EnemyBuilder;
using Object = UnityEngine.Object;

/// <summary>
/// The run in the Game scene (LevelScene): enemies on their paths, waves, levels, hyperspace, loops, game over.
/// </summary>
public class LevelTests : IDisposable
{
    /// <summary>
    /// BulletML script: the top action repeats 99 times, firing one bullet and then waiting 10
    /// frames, so 30 frames of attack give about three bullets, which the later 2 to 4 range
    /// allows.
    /// </summary>
    const string Burst = @"<bulletml><action label=""top""><repeat><times>99</times><action><fire><bullet/></fire><wait>10</wait></action></repeat></action></bulletml>";

    public LevelTests()
    {
        // Each test builds its scene on a freshly reset engine.
        Engine.Reset();
    }

    public void Dispose()
    {
        // UtcNow is static and the daily-run test replaces it, so it is set back to the real clock
        // after every test.
        DailyrunService.UtcNow = () => DateTime.UtcNow;
    }

    /// <summary>The ship flies onto the middle one of the three upgrades offered and picks it; returns them all.</summary>
    static UpgradePickableScript[] PickOffered()
    {
        // Waits at most 10 frames for exactly three offers, holds Right until the ship's Pickable
        // is offered[1] (within 120 frames), then holds Space for 1 to take it; callers check that
        // offered[1] is the one kept.
        Assert.True(LevelScene.Until(() => Object.FindObjectsOfType<UpgradePickableScript>().Length == 3, 10));
        UpgradePickableScript[] offered = Object.FindObjectsOfType<UpgradePickableScript>();
        Engine.PressKey(KeyCode.RightArrow);
        Assert.True(LevelScene.Until(() => PlayerScene.Player.Pickable == offered[1], 120));
        Engine.ReleaseKey(KeyCode.RightArrow);
        PlayerScene.Hold(KeyCode.Space, 1);
        return offered;
    }

    static WaveScript CurrentWave()
    {
        // The most recently found wave that has not ended, or null when none is running.
        return Object.FindObjectsOfType<WaveScript>().LastOrDefault(w => !w.IsEnded);
    }

    [Fact]
    public void AWaveEnemyFollowsItsPathFiresWhilePausedAndIsShotDownThenItsWaveCommits()
    {
        // Starts at (8, 0) and follows its points in turn: 2 to the left at speed 2, a pause of 3
        // with attack on, then away to the right.
        EnemyScript fighter = PathEnemy<EnemyScript>("Fighter", new Vector3(8f, 0f), 3f, 2f, Burst,
            Point(-2f, 0f), Point(0f, 0f, 3f, false, true), Point(30f, 0f, 0f, true));
        LevelScene.Load(new[] { LevelScene.Wave("Fighters", WaveType.KillAll, fighter.gameObject) }, LevelScene.Bosses("Boss"));

        Assert.True(LevelScene.Until(() => Object.FindObjectOfType<EnemyScript>() != null));
        BehaviorScript path = Object.FindObjectOfType<BehaviorScript>();
        PlayerScene.Frames(30);
        // At speed 2 and 60 frames a second, each frame moves -2/60 in x; no bullets exist before
        // the pause.
        Assert.Equal(-2f / 60f, path.Movement.x, 4);
        Assert.Equal(2f, path.Speed);
        Assert.False(path.Attack);
        Assert.Empty(Object.FindObjectsOfType<BulletScript>());

        Assert.True(LevelScene.Until(() => path.PauseTime > 0f));
        // The pause begins at 8 − 2 = 6, with speed 0 and attack on.
        Assert.Equal(new Vector3(6f, 0f), path.transform.position);
        Assert.Equal(0f, path.Speed);
        Assert.True(path.Attack);
        PlayerScene.Frames(30);
        Assert.InRange(Object.FindObjectsOfType<BulletScript>().Length, 2, 4);

        // X is held until the fighter is destroyed, which ends its KillAll wave; the boss wave
        // then follows within 10 frames, with 50 points committed and combo 3.
        Engine.PressKey(KeyCode.X);
        Assert.True(LevelScene.Until(() => path == null, 120));
        Engine.ReleaseKey(KeyCode.X);
        Assert.True(LevelScene.Until(() => CurrentWave()?.wave.name == "Boss", 10));
        Assert.Equal(50, PlayerScene.Score.Total);
        Assert.Equal(3, PlayerScene.Score.Combo);
        Assert.Equal(ScoreWaveType.Boss, PlayerScene.Score.WaveType);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The names of the waves played, in order, while the frames run until the condition holds.</summary>
    static List<string> WavesUntil(Func<bool> condition, int limit = 3000)
    {
        var names = new List<string>();
        // Waves already in the scene go into seen first, so only new ones are recorded;
        // HashSet.Add returns true only for an unseen wave, so the Where filter adds each name
        // once, in the frame it first appears.
        var seen = new HashSet<WaveScript>(Object.FindObjectsOfType<WaveScript>());
        // The result of Until is not checked here; callers assert on the recorded names instead.
        LevelScene.Until(() =>
        {
            foreach (WaveScript wave in Object.FindObjectsOfType<WaveScript>().Where(seen.Add))
            {
                names.Add(wave.wave.name);
            }
            return condition();
        }, limit);
        return names;
    }

    [Fact]
    public void ALevelPlaysItsBankWavesACargoAndItsBossThenJumpsToLevelTwoAndSavesIt()
    {
        GameObject drifter = PathEnemy("Drifter", new Vector3(9f, 3f), 1f, 30f, Point(-40f, 0f));
        GameObject wind = PlayerScene.Prefab("Wind", "Untagged");
        wind.AddComponent<SolarWindScript>().duration = 999f;
        LevelScene.Load(new[] { LevelScene.Wave("Drifters", WaveType.KillAll, drifter), LevelScene.Wave("Wind", WaveType.Cosmetic, wind) },
            LevelScene.Bosses("Boss1", "Boss2"),
            generator =>
            {
                // Three bank waves and one cargo per level, then the boss.
                generator.wavesPerLevel = 3;
                generator.cargosPerLevel = 1;
            }, () => LevelScene.PlainRun(2));

        // The cosmetic wind ends its wave at once and blows on until the boss; the cargo's wave lasts while it flies.
        bool cargoSeen = false, windSeen = false;
        List<string> played = WavesUntil(() =>
        {
            cargoSeen |= Object.FindObjectOfType<CargoScript>() != null;
            // windSeen needs the wind and an enemy at the same time, which shows the wind
            // outlasting its own wave.
            windSeen |= Object.FindObjectOfType<SolarWindScript>() != null && Object.FindObjectOfType<EnemyScript>() != null;
            return CurrentWave()?.wave.name == "Boss1";
        });
        // Three bank waves (Wind, Drifters, Drifters), then the cargo, then Boss1.
        Assert.Equal(new[] { "Wind", "Drifters", "Drifters", "Cargo", "Boss1" }, played);
        Assert.True(cargoSeen && windSeen);
        Assert.Null(Object.FindObjectOfType<CargoScript>());
        // The cargo is gone when the boss wave starts; the wind goes one frame later.
        PlayerScene.Frames(1);
        Assert.Null(Object.FindObjectOfType<SolarWindScript>());
        Assert.Equal(1, LevelScene.Generator.Level);

        // The boss goes down: three upgrades the run can take are offered; once one is picked the others go.
        Object.FindObjectsOfType<EnemyScript>().Single(e => e.name.StartsWith("Boss1")).Health.Kill(null);
        UpgradePickableScript[] offered = PickOffered();
        // The three offers have distinct types, and the level stays 1 until the jump.
        Assert.Equal(3, offered.Select(u => u.upgrade.type).Distinct().Count());
        Assert.Equal(1, LevelScene.Generator.Level);
        PlayerScene.Frames(150);
        Assert.Equal(new[] { offered[1] }, Object.FindObjectsOfType<UpgradePickableScript>());
        // The picked upgrade becomes the run's only upgrade.
        Assert.Equal(offered[1].upgrade, UpgradesListScript.instance.upgrades.Single());

        // After its animation, Level 2 is saved and the ship jumps to the boss backdrop.
        Assert.True(LevelScene.Until(() => LevelScene.Generator.Level == 2, 600));
        Assert.Equal(2, GameSaveHandler.Save.game.bestLevel);
        Assert.True(LevelScene.Until(() => LevelScene.Backdrops.CurrentBackground == LevelScene.Backdrops.bossBackground, 600));
        // After the jump the background bonus reads 2 under the Loops label.
        Assert.Equal(2f, PlayerScene.Score.BackgroundBonus);
        Assert.Equal("Loops", PlayerScene.Score.BackgroundBonusType);
        played = WavesUntil(() => CurrentWave() != null, 600);
        Assert.Equal(new[] { "Drifters" }, played);
        Assert.False(PlayerScene.Player.ControlsLocked);
        // Loading the save again and waiting for IsReady shows that bestLevel 2 was written, not
        // just held in memory.
        GameSaveHandler.LoadSave();
        Assert.True(LevelScene.Until(() => GameSaveHandler.IsReady, 60));
        Assert.Equal(2, GameSaveHandler.Save.game.bestLevel);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A comet rain event: CometsMaster over one launcher throwing plain rocks for a second.</summary>
    static GameObject CometRain()
    {
        GameObject rain = PlayerScene.Prefab("Comets", "Untagged");
        rain.AddComponent<CometsMaster>();
        // The launcher is a child of the rain object: one second of rocks at frequency 0.4 with no
        // variation, every one of them the plain rock.
        CometLauncherScript launcher = PlayerScene.Prefab("Launcher", "Untagged", rain).AddComponent<CometLauncherScript>();
        launcher.duration = 1f;
        launcher.frequency = 0.4f;
        launcher.frequencyVariation = 0f;
        GameObject rock = PlayerScene.Prefab("Rock", "Untagged");
        rock.AddComponent<SpriteRenderer>();
        launcher.elements = new[] { new AsteroidFieldElement { prefab = rock, purcent = 1f } };
        return rain;
    }

    [Fact]
    public void AnEventWaveScoresWithItsMultiplierUntilItsCometRainReportsItsEnd()
    {
        Wave comets = LevelScene.Wave("Comets", WaveType.RandomEvent, CometRain());
        // A multiplier of 3 with a label key; while the wave runs, both reach the score as
        // WaveBonus and the localized WaveBonusType.
        comets.eventMultiplier = 3f;
        comets.eventMultiplierNameKey = "Over_Label_Combo";
        LevelScene.Load(new[] { comets }, LevelScene.Bosses("Boss"));

        Assert.True(LevelScene.Until(() => Object.FindObjectOfType<CometLauncherScript>() != null));
        Assert.Equal(3f, PlayerScene.Score.WaveBonus);
        Assert.Equal(I18n.GetString("Over_Label_Combo"), PlayerScene.Score.WaveBonusType);
        // After 600 frames the event wave is still current and at least two rocks are moving.
        PlayerScene.Frames(600);
        Assert.Equal("Comets", CurrentWave().wave.name);
        Assert.True(Object.FindObjectsOfType<MoveScript>().Length >= 2);

        // 20 s after its last rock the launcher is gone, and so is the event.
        Assert.True(LevelScene.Until(() => CurrentWave()?.wave.name == "Boss", 1200));
        Assert.Null(Object.FindObjectOfType<CometLauncherScript>());
        // When the event ends, the bonus goes back to 1 with an empty label.
        Assert.Equal(1f, PlayerScene.Score.WaveBonus);
        Assert.Equal(string.Empty, PlayerScene.Score.WaveBonusType);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WhenTheShipDiesTheWavesStopAndTheRunIsScoredSavedSentAndOver()
    {
        GameObject target = PathEnemy("Target", new Vector3(3f, 0f), 1f, 1f, Point(0f, 0f, 999f));
        LevelScene.Load(new[] { LevelScene.Wave("Target", WaveType.KillAll, target) }, LevelScene.Bosses("Boss"),
            generator => generator.wavesPerLevel = 2);
        // The first target's wave commits 50 points; the second falls at combo 3, and the ship dies before its wave ends.
        Engine.PressKey(KeyCode.X);
        // X is held until TotalWave reaches 150; the ship is then killed before that wave commits.
        Assert.True(LevelScene.Until(() => PlayerScene.Score.TotalWave == 150));
        Engine.ReleaseKey(KeyCode.X);
        PlayerScene.Player.Health.Kill(null);

        PlayerScene.Frames(2);
        LeaderboardEntry last = LevelScene.Generator.LastScore;
        // The entry's 200 points are the 50 committed plus the 150 still pending, while
        // Score.Total stays 50; level, run and seed are all 1, with the SMG and no second weapon.
        Assert.Equal((200L, 1, 1, WeaponEnum.SMG, WeaponEnum.None, 1), (last.points, last.level, last.run, last.wpn1, last.wpn2, last.seed));
        Assert.Equal(1, GameSaveHandler.Save.game.bestLevel);
        // A totalPlayTime above 0.5 shows the run's time was added to the save.
        Assert.True(GameSaveHandler.Save.game.totalPlayTime > 0.5f);
        // The very same entry object reaches the leaderboard service.
        Assert.Same(last, GameServices.LeaderboardService.LastScore);
        Assert.True(LevelScene.GameOver.gameObject.activeInHierarchy);
        // 120 frames let the game-over screen fill in before its label and score view are read.
        PlayerScene.Frames(120);
        Assert.Empty(Engine.Exceptions);
        Assert.Equal("COMBO x3   0 LOOPS", LevelScene.GameOver.dataLabel.text);
        Assert.True(LevelScene.GameOver.scoreView.gameObject.activeSelf);
        // The health block is faded out and no wave is left running.
        Assert.Equal(0f, GameUI.instance.hudView.healthBlock.GetComponent<UIWidget>().alpha);
        Assert.Equal(50, PlayerScene.Score.Total);
        Assert.Null(CurrentWave());

        LeaderboardEntry best = null;
        // The best score arrives through a callback, which gets at most 10 frames.
        GameServices.LeaderboardService.GetBestScoreForCurrentUser(entry => best = entry);
        Assert.True(LevelScene.Until(() => best != null, 10));
        Assert.True(best.points >= 200);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterTheLoopsLastBossTheNextRunStartsOnTheLoopBackdropWithStrongerEnemies()
    {
        GameObject guard = PathEnemy("Guard", new Vector3(5f, -3f), 1f, 1f, Point(0f, 0f, 999f));
        // With no suicide bullets, killing the guard fires nothing.
        guard.AddComponent<LoopScript>().suicideBulletsCount = 0;
        LevelScene.Load(new[] { LevelScene.Wave("Guards", WaveType.KillAll, guard) }, LevelScene.Bosses("Boss"));
        Assert.True(LevelScene.Until(() => Object.FindObjectOfType<LoopScript>() != null));
        // On the first run the guard has 1 hp.
        Assert.Equal(1f, Object.FindObjectOfType<LoopScript>().GetComponent<HealthScript>().hp);
        Object.FindObjectOfType<LoopScript>().GetComponent<HealthScript>().Kill(null);
        Assert.True(LevelScene.Until(() => CurrentWave()?.wave.name == "Boss"));

        // In the boss wave, the only enemy left is the boss.
        Object.FindObjectOfType<EnemyScript>().Health.Kill(null);
        PickOffered();
        // The pick after the loop's last boss starts run 2 back at level 1, with the victory
        // widget shown and bestRun saved as 2.
        Assert.True(LevelScene.Until(() => LevelScene.Generator.Run == 2, 600));
        Assert.Equal(1, LevelScene.Generator.Level);
        Assert.True(GameUI.instance.victoryWidget.gameObject.activeSelf);
        Assert.Equal(2, GameSaveHandler.Save.game.bestRun);
        Assert.True(LevelScene.Until(() => LevelScene.Backdrops.CurrentBackground == LevelScene.Backdrops.loopBackground, 600));
        Assert.True(LevelScene.Until(() => !GameUI.instance.victoryWidget.gameObject.activeSelf, 600));

        Assert.True(LevelScene.Until(() => Object.FindObjectOfType<LoopScript>() != null, 600));
        // The same guard returns in run 2 with 11 hp.
        Assert.Equal(11f, Object.FindObjectOfType<LoopScript>().GetComponent<HealthScript>().hp);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OnTheSecondLoopADyingEnemyAimsItsFirstPartingBulletAtTheShip()
    {
        GameObject guard = PathEnemy("Guard", new Vector3(5f, -3f), 1f, 1f, Point(0f, 0f, 999f));
        LoopScript parting = guard.AddComponent<LoopScript>();
        parting.alwaysTargetPlayer = true;
        parting.suicideBulletsForCircle = "bullet";
        LevelScene.Load(new[] { LevelScene.Wave("Guards", WaveType.KillAll, guard) }, LevelScene.Bosses("Boss"), null,
            () => LevelGeneratorParameters.SetGameParameters(1, 2, true, false, WeaponEnum.SMG, WeaponEnum.None, true, false, null));
        Assert.True(LevelScene.Until(() => Object.FindObjectOfType<LoopScript>() != null));
        Transform enemy = Object.FindObjectOfType<LoopScript>().transform;
        // The aim is taken before the kill; a y above 1 keeps it well off the horizontal, so the
        // angle check tells an aimed bullet from the others.
        Vector3 aim = PlayerScene.Player.transform.position - enemy.position;
        Assert.True(aim.y > 1f);

        enemy.GetComponent<HealthScript>().Kill(null);
        // Within 5 frames there are two bullets; their positions are recorded, one step runs, and
        // at least one bullet must have moved within 1 degree of the aim.
        Assert.True(LevelScene.Until(() => Object.FindObjectsOfType<BulletScript>().Length == 2, 5));
        BulletScript[] bullets = Object.FindObjectsOfType<BulletScript>();
        Vector3[] from = bullets.Select(b => b.transform.position).ToArray();
        Engine.Frame(PlayerScene.Step);
        Assert.Contains(Enumerable.Range(0, 2), i => Vector3.Angle(bullets[i].transform.position - from[i], aim) < 1f);
    }

    [Fact]
    public void TheIntroFromTheControlsPanelCarriesItsBackdropIntoTheFirstLevelUntilTheFirstJump()
    {
        // The using declaration disposes the MenuScene when the test ends.
        using var menu = new MenuScene();
        IntroScript intro = null;
        ControlsPanel controls = null;
        menu.Load("Menu", () =>
        {
            intro = new GameObject("Intro").AddComponent<IntroScript>();
            intro.background = new GameObject("Menu backdrop");
            intro.background.AddComponent<BackgroundScript>();
            controls = menu.Panel<ControlsPanel>("Controls");
            controls.introScript = intro;
        });
        // Register only records the waves and bosses; StartGame below is what loads the Game
        // scene.
        LevelScene.Register(new[] { LevelScene.Wave("Drifters", WaveType.KillAll, PathEnemy("Drifter", new Vector3(9f, 3f), 1f, 30f, Point(-40f, 0f))) },
            LevelScene.Bosses("Boss1", "Boss2"));

        controls.StartGame();
        Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The HUD starts hidden; after Drive runs the scene, the intro and its backdrop survive
        // the switch, and that backdrop is the only BackgroundScript.
        Assert.False(GameUI.instance.hudView.gameObject.activeSelf);
        PlayerScene.Drive();
        // These != null checks use Unity's overloaded operator, so a destroyed intro counts as
        // null.
        Assert.True(intro != null && intro.background != null);
        Assert.Equal(new[] { intro.background }, Object.FindObjectsOfType<BackgroundScript>().Select(b => b.gameObject));

        Assert.True(LevelScene.Until(() => CurrentWave()?.wave.name == "Boss1"));
        // The HUD shows once Boss1's wave is current, and the intro is still alive.
        Assert.True(GameUI.instance.hudView.gameObject.activeSelf);
        Assert.True(intro != null);
        Object.FindObjectOfType<EnemyScript>().Health.Kill(null);
        PickOffered();
        // After the first jump the intro goes, then its backdrop, with the generator on level 2.
        Assert.True(LevelScene.Until(() => intro == null, 600));
        Assert.True(LevelScene.Until(() => intro.background == null, 600));
        Assert.Equal(2, LevelScene.Generator.Level);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(-1f, 0f)]
    [InlineData(0f, 1f)]
    public void ALoopingLayerRecyclesItsPartsSoTheScreenStaysCovered(float dx, float dy)
    {
        EnemyBuilder.Camera();
        var layer = new GameObject("Stars").AddComponent<BackgroundScrollingScript>();
        layer.direction = new Vector2(dx, dy);
        layer.speed = 0.1f;
        layer.isLooping = true;
        // The layer starts so its first part lies past the edge where the scroll ends: x −8 for
        // leftward scroll, y 6 for upward.
        layer.transform.position = dx != 0f ? new Vector3(-8f, 0f) : new Vector3(0f, 6f);
        var texture = new Texture2D(800, 800);
        var parts = new List<SpriteRenderer>();
        for (int i = 0; i < 4; i++)
        {
            var part = new GameObject("Part" + i);
            part.transform.parent = layer.transform;
            // Side by side along the scroll, the first past the screen's edge where the scroll ends: 8 wide, or 4 high.
            part.transform.localPosition = dx != 0f ? new Vector3(8f * i, 0f) : new Vector3(0f, -4f * i);
            SpriteRenderer sprite = part.AddComponent<SpriteRenderer>();
            // Sprite.Create without a pixelsPerUnit uses 100, so horizontal parts are 8 by 10
            // units and vertical ones 18 by 4; the four parts start spanning x −12 to 20, or y −8
            // to 8.
            sprite.sprite = Sprite.Create(texture, new Rect(0f, 0f, dx != 0f ? 800f : 1800f, dx != 0f ? 1000f : 400f), new Vector2(0.5f, 0.5f));
            parts.Add(sprite);
        }

        Rect view = UnityEngine.Camera.main.GetRect();
        // Each of the 400 frames sweeps the parts in order of their lower edge, extending covered
        // from the view's low edge whenever a part starts within 0.01 of it; covered must reach
        // the view's high edge.
        for (int frame = 0; frame < 400; frame++)
        {
            Engine.Frame(PlayerScene.Step);
            float covered = dx != 0f ? view.xMin : view.yMin;
            foreach (Bounds b in parts.Select(p => p.bounds).OrderBy(b => dx != 0f ? b.min.x : b.min.y))
            {
                if ((dx != 0f ? b.min.x : b.min.y) <= covered + 0.01f)
                {
                    covered = Mathf.Max(covered, dx != 0f ? b.max.x : b.max.y);
                }
            }
            Assert.True(covered >= (dx != 0f ? view.xMax : view.yMax), "uncovered at frame " + frame);
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASparseLayerScrollingDownBringsItsPartsBackFromAboveTheScreen()
    {
        EnemyBuilder.Camera();
        var layer = new GameObject("Planets").AddComponent<BackgroundScrollingScript>();
        layer.direction = new Vector2(0f, -1f);
        layer.speed = 0.1f;
        layer.isLooping = true;
        var texture = new Texture2D(200, 200);
        var parts = new List<SpriteRenderer>();
        for (int i = 0; i < 2; i++)
        {
            var part = new GameObject("Planet" + i);
            part.transform.parent = layer.transform;
            // Planets sit at y 0 and 3, each 2 units square at 100 pixels per unit.
            part.transform.localPosition = new Vector3(0f, 3f * i);
            SpriteRenderer sprite = part.AddComponent<SpriteRenderer>();
            sprite.sprite = Sprite.Create(texture, new Rect(0f, 0f, 200f, 200f), new Vector2(0.5f, 0.5f));
            parts.Add(sprite);
        }

        // Two planets 3 apart don't fill the screen: each one recycled waits above the top edge, out of sight.
        float top = UnityEngine.Camera.main.GetRect().yMax;
        int recycled = 0;
        for (int frame = 0; frame < 300; frame++)
        {
            // The scroll only moves parts down, so a part whose y rose in one frame has been moved
            // back; its bottom must then be at or above the top of the view.
            float[] before = parts.Select(p => p.transform.position.y).ToArray();
            Engine.Frame(PlayerScene.Step);
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].transform.position.y > before[i])
                {
                    recycled++;
                    Assert.True(parts[i].bounds.min.y >= top, "in sight at frame " + frame);
                }
            }
        }
        Assert.True(recycled >= 2);
    }

    [Fact]
    public void TheSameSeedReplaysTheSameWaves()
    {
        Func<int, List<string>> run = seed =>
        {
            // Each run resets the engine and rebuilds its bank, so the runs share no state.
            Engine.Reset();
            Wave[] bank = new[] { "A", "B", "C" }.Select(n => LevelScene.Wave(n, WaveType.KillAll, PathEnemy(n, new Vector3(9f, 3f), 1f, 60f, Point(-40f, 0f)))).ToArray();
            LevelScene.Load(bank, LevelScene.Bosses("Boss"), g => g.wavesPerLevel = 6, () => LevelScene.PlainRun(seed));
            return WavesUntil(() => CurrentWave()?.wave.name == "Boss");
        };
        List<string> first = run(5);
        // Six waves plus the boss give 7 names; the same seed repeats the list exactly, and seed 6
        // changes it.
        Assert.Equal(7, first.Count);
        Assert.Equal(first, run(5));
        Assert.NotEqual(first, run(6));
    }

    [Theory]
    [InlineData(WaveType.KillAll, ScoreWaveType.KillAll)]
    [InlineData(WaveType.Labyrinth, ScoreWaveType.Labyrinth)]
    [InlineData(WaveType.Boss, ScoreWaveType.Boss)]
    [InlineData(WaveType.Cosmetic, ScoreWaveType.KillAll)]
    [InlineData(WaveType.RandomEvent, ScoreWaveType.KillAll)]
    public void EachKindOfWaveTellsTheScoreItsObjective(WaveType kind, ScoreWaveType objective)
    {
        // The wave holds one enemy built by LevelScene.Boss; the handler is attached after Load,
        // and the first objective it gets within 3 frames is checked, with Cosmetic and
        // RandomEvent both reporting KillAll.
        LevelScene.Load(new[] { LevelScene.Wave("Wave", kind, LevelScene.Boss("Enemy")) }, LevelScene.Bosses("Boss"));
        var objectives = new List<ScoreWaveType>();
        PlayerScene.Score.OnWaveTypeChanged += objectives.Add;
        PlayerScene.Frames(3);
        Assert.Equal(objective, objectives[0]);
    }

    [Fact]
    public void WavesEndByTheirKindAndCountWhoLeftAlive()
    {
        PlayerScene.Load();
        GameObject wall = PathEnemy("Wall", new Vector3(9f, 2f), 1f, 30f, Point(-40f, 0f));
        // The wall counts neither toward a wave's end nor toward a perfect, and the post does not
        // count toward ending a labyrinth.
        wall.GetComponent<EnemyScript>().countForWaveEnd = false;
        wall.GetComponent<EnemyScript>().countForPerfect = false;
        GameObject post = LevelScene.Boss("Post");
        post.GetComponent<EnemyScript>().countForWaveEndInLabyrinths = false;

        // A labyrinth waits for its walls, not for what only counts elsewhere.
        WaveScript maze = WaveScript.Play(LevelScene.Wave("Maze", WaveType.Labyrinth, wall, post));
        PlayerScene.Frames(10);
        Assert.False(maze.IsEnded);
        // The maze ends once the wall has flown off, within 120 frames: one enemy to kill and none
        // missed.
        Assert.True(LevelScene.Until(() => maze.IsEnded, 120));
        Assert.Equal((1, 0), (maze.EnemiesToKill, maze.EnemiesMissed));

        // A plain wave waits for its post; the runner that got away is missed, the killed one is not.
        GameObject runner = PathEnemy("Runner", new Vector3(9f, -2f), 1f, 30f, Point(-40f, 0f));
        WaveScript plain = WaveScript.Play(LevelScene.Wave("Plain", WaveType.KillAll, wall, runner, post));
        PlayerScene.Frames(120);
        Assert.False(plain.IsEnded);
        // The plain wave is still running after 120 frames because the post is alive; killing the
        // post ends it, with the runner counted as missed: 2 to kill, 1 missed.
        plain.GetComponentsInChildren<EnemyScript>().Single(e => e.name.StartsWith("Post")).Health.Kill(null);
        Assert.True(LevelScene.Until(() => plain.IsEnded, 10));
        Assert.Equal((2, 1), (plain.EnemiesToKill, plain.EnemiesMissed));

        WaveScript cosmetic = WaveScript.Play(LevelScene.Wave("Stars", WaveType.Cosmetic, post));
        PlayerScene.Frames(2);
        // A cosmetic wave ends within 2 frames even though the post is alive.
        Assert.True(cosmetic.IsEnded);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(true, false, false, new[] { "Cargo" })]
    [InlineData(true, true, true, new[] { "CargoDouble", "CargoDouble" })]
    [InlineData(false, false, true, new string[0])]
    public void CargosComeAsTheRunAllowsPlusOneForEachCargoBonus(bool allowed, bool doubleOnly, bool bonus, string[] cargos)
    {
        // Rows: cargo allowed gives one Cargo; allowed, double only and a CargoBonus give two
        // CargoDouble, one plus one for the bonus; not allowed gives none, though the bonus is
        // still held.
        List<UpgradeType> upgrades = bonus ? new List<UpgradeType> { UpgradeType.CargoBonus } : null;
        LevelScene.Load(new Wave[0], LevelScene.Bosses("Boss"), g => g.cargosPerLevel = 1,
            () => LevelGeneratorParameters.SetGameParameters(1, 1, true, false, WeaponEnum.SMG, WeaponEnum.None, allowed, doubleOnly, upgrades));
        List<string> played = WavesUntil(() => CurrentWave()?.wave.name == "Boss");
        // LINQ Append puts Boss after the expected cargos.
        Assert.Equal(cargos.Append("Boss"), played);
        Assert.Equal(bonus, UpgradesListScript.HasUpgrade(UpgradeType.CargoBonus));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ADailyRunSendsItsScoreToTheDailyBoardAndASuperplayToNone(bool daily)
    {
        // A plain day, well after its 02:00 UTC start: the clock does not choose the run.
        DailyrunService.UtcNow = () => new DateTime(2026, 3, 16, 12, 0, 0, DateTimeKind.Utc);
        // The daily row takes its parameters from CurrentDaily; the other row passes 1234 and
        // false to SetGameParameters.
        LevelScene.Load(new Wave[0], LevelScene.Bosses("Boss"), null, () =>
        {
            if (daily)
            {
                LevelGeneratorParameters.SetDailyParameters(GameServices.DailyrunService.CurrentDaily);
            }
            else
            {
                LevelGeneratorParameters.SetGameParameters(1234, 1, false, false, WeaponEnum.SMG, WeaponEnum.None, true, false, null);
            }
        });
        Assert.Equal(daily, LevelScene.Generator.isDailyRun);
        PlayerScene.Player.Health.Kill(null);
        PlayerScene.Frames(3);
        Assert.NotNull(LevelScene.Generator.LastScore);
        // In both rows the generator keeps the score, but the leaderboard service receives none.
        Assert.Null(GameServices.LeaderboardService.LastScore);

        LeaderboardEntry entry = null;
        GameServices.DailyrunService.GetDailyScore(e => entry = e);
        PlayerScene.Frames(3);
        // The daily score service returns an entry with the same seed only in the daily row.
        Assert.Equal(daily, entry != null && entry.seed == LevelScene.Generator.LastScore.seed);
    }

    [Fact]
    public void BackdropsTakeTurnsApartFromTheIntroAndLeaveNoPlasmaJetBehind()
    {
        LevelScene.Load(new Wave[0], null);
        var backdrops = new List<string> { LevelScene.Backdrops.CurrentBackground.name };
        Func<int, bool> jets = count => Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name.StartsWith("PlasmaJet")) >= count;
        foreach (bool intro in new[] { true, false, false })
        {
            bool done = false;
            // The last argument is the completion callback, and each change must finish within 600
            // frames; the intro change sits between Env1 and Env2 without breaking their
            // alternation.
            LevelScene.Backdrops.ChangeLevel(intro, false, null, () => done = true);
            Assert.True(LevelScene.Until(() => done, 600));
            backdrops.Add(LevelScene.Backdrops.CurrentBackground.name);
            if (backdrops.Last() == "Env2")
            {
                // On Env2 at least two plasma jets appear; after the switch back to Env1 none
                // remain.
                Assert.True(LevelScene.Until(() => jets(2), 120));
            }
        }
        Assert.Equal(new[] { "Env1", "Intro", "Env2", "Env1" }, backdrops);
        Assert.False(jets(1));
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 2)]
    public void AHitOnTheShipCostsTheComboHalfWithTheUpgradeAndItsWavesNoDamageBonus(bool halfLoss, int comboAfterHit)
    {
        GameObject target = PathEnemy("Target", new Vector3(3f, 0f), 1f, 1f, Point(0f, 0f, 999f));
        List<UpgradeType> upgrades = halfLoss ? new List<UpgradeType> { UpgradeType.ScoreComboLossBonus } : null;
        LevelScene.Load(new[] { LevelScene.Wave("Target", WaveType.KillAll, target) }, LevelScene.Bosses("Boss"), g => g.wavesPerLevel = 3,
            () => LevelGeneratorParameters.SetGameParameters(1, 1, true, false, WeaponEnum.SMG, WeaponEnum.None, true, false, upgrades));
        Engine.PressKey(KeyCode.X);
        Assert.True(LevelScene.Until(() => PlayerScene.Score.Combo == 5));
        // The shot lands on the ship's own position; from combo 5 the combo falls to 1 without the
        // upgrade, or to 2 with it.
        PlayerScene.EnemyShot(PlayerScene.Player.transform.position, 1f);
        Assert.True(LevelScene.Until(() => PlayerScene.Score.Combo < 5, 5));
        Assert.Equal(comboAfterHit, PlayerScene.Score.Combo);

        // The third target's wave still earns its kill-all bonus, not the no-damage one.
        Assert.True(LevelScene.Until(() => CurrentWave()?.wave.name == "Boss", 120));
        // The next wave commit adds one to the combo.
        Assert.Equal(comboAfterHit + 1, PlayerScene.Score.Combo);
    }

    [Fact]
    public void AMissileSpeedsUpGraduallyOnceItsPropulsionStarts()
    {
        PlayerScene.Load();
        GameObject prefab = PlayerScene.Prefab("Missile", "Player");
        prefab.AddComponent<SpriteRenderer>();
        MoveScript move = prefab.AddComponent<MoveScript>();
        move.direction = new Vector2(1f, 0f);
        // The missile starts at speed 0; after startDelay 0.1 the boost raises it toward
        // finalSpeed 1.
        move.speed = 0f;
        MissileBoostShot missile = prefab.AddComponent<MissileBoostShot>();
        missile.finalSpeed = 1f;
        missile.startDelay = 0.1f;
        Transform shot = PlayerScene.Spawn(prefab, Vector3.zero).transform;

        var steps = new List<float>();
        for (int frame = 0; frame < 30; frame++)
        {
            float x = shot.position.x;
            Engine.Frame(PlayerScene.Step);
            steps.Add(shot.position.x - x);
        }
        // The first frame moves nothing; by frame 30 the step is between 0.05 and 0.5 per frame.
        Assert.Equal(0f, steps[0]);
        Assert.InRange(steps.Last(), 0.05f, 0.5f);
    }

    [Fact]
    public void APlainObjectPlaysItsDeathEffectsWhenDestroyed()
    {
        PlayerScene.Load();
        var debris = new GameObject("Debris");
        debris.AddComponent<SpriteRenderer>();
        EffectsOnDeath effects = debris.AddComponent<EffectsOnDeath>();
        effects.effects = new[] { new EffectOnDeath { name = "Explosion", minInstances = 1, maxInstances = 1 } };
        effects.sound = SoundsList.BossExplosion;
        // One frame lets the components start before the object is destroyed.
        PlayerScene.Frames(1);

        Object.Destroy(debris);
        PlayerScene.Frames(1);
        Assert.Contains(Object.FindObjectsOfType<SpecialEffectScript>(), e => e.name.StartsWith("Explosion"));
        // The sound is recorded among the one-shots under its event path, "event:/" followed by
        // its name.
        Assert.Contains(FMOD_StudioSystem.instance.OneShots, s => s.Key == "event:/" + SoundsList.BossExplosion);
    }
}
