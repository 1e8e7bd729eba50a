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
public class LevelTests
{
    const string Burst = @"<bulletml><action label=""top""><repeat><times>99</times><action><fire><bullet/></fire><wait>10</wait></action></repeat></action></bulletml>";

    public LevelTests()
    {
        Engine.Reset();
    }

    static GameObject Boss(string name)
    {
        return PathEnemy(name, new Vector3(5f, 3f), 100f, 1f, Point(0f, 0f, 999f));
    }

    static WaveScript CurrentWave()
    {
        return Object.FindObjectsOfType<WaveScript>().LastOrDefault(w => !w.IsEnded);
    }

    [Fact]
    public void AWaveEnemyFollowsItsPathFiresWhilePausedAndIsShotDownThenItsWaveCommits()
    {
        EnemyScript fighter = PathEnemy<EnemyScript>("Fighter", new Vector3(8f, 0f), 3f, 2f, Burst,
            Point(-2f, 0f), Point(0f, 0f, 3f, false, true), Point(30f, 0f, 0f, true));
        LevelScene.Load(new[] { LevelScene.Wave("Fighters", WaveType.KillAll, fighter.gameObject) }, new[] { LevelScene.Wave("Boss", WaveType.Boss, Boss("Boss")) });

        Assert.True(LevelScene.Until(() => Object.FindObjectOfType<EnemyScript>() != null));
        BehaviorScript path = Object.FindObjectOfType<BehaviorScript>();
        PlayerScene.Frames(30);
        Assert.Equal(-2f / 60f, path.Movement.x, 4);
        Assert.Equal(2f, path.Speed);
        Assert.False(path.Attack);
        Assert.Empty(Object.FindObjectsOfType<BulletScript>());

        Assert.True(LevelScene.Until(() => path.PauseTime > 0f));
        Assert.Equal(new Vector3(6f, 0f), path.transform.position);
        Assert.Equal(0f, path.Speed);
        Assert.True(path.Attack);
        PlayerScene.Frames(30);
        Assert.InRange(Object.FindObjectsOfType<BulletScript>().Length, 2, 4);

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
        var seen = new HashSet<WaveScript>(Object.FindObjectsOfType<WaveScript>());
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
        GameObject boss = Boss("Boss1");
        LevelScene.Load(new[] { LevelScene.Wave("Drifters", WaveType.KillAll, drifter) },
            new[] { LevelScene.Wave("Boss1", WaveType.Boss, boss), LevelScene.Wave("Boss2", WaveType.Boss, Boss("Boss2")) },
            generator =>
            {
                generator.wavesPerLevel = 2;
                generator.cargosPerLevel = 1;
            });

        bool cargoSeen = false;
        List<string> played = WavesUntil(() =>
        {
            cargoSeen |= Object.FindObjectOfType<CargoScript>() != null;
            return CurrentWave()?.wave.name == "Boss1";
        });
        Assert.Equal(new[] { "Drifters", "Drifters", "Cargo", "Boss1" }, played);
        Assert.True(cargoSeen);
        Assert.Equal(1, LevelScene.Generator.Level);

        // The boss goes down: the level ends, Level 2 is saved and the ship jumps to the boss backdrop.
        Object.FindObjectsOfType<EnemyScript>().Single(e => e.name.StartsWith("Boss1")).Health.Kill(null);
        Assert.True(LevelScene.Until(() => LevelScene.Generator.Level == 2, 10));
        Assert.Equal(2, GameSaveHandler.Save.game.bestLevel);
        Assert.True(LevelScene.Until(() => LevelScene.Backdrops.CurrentBackground == LevelScene.Backdrops.bossBackground, 600));
        played = WavesUntil(() => CurrentWave() != null, 600);
        Assert.Equal(new[] { "Drifters" }, played);
        Assert.False(PlayerScene.Player.ControlsLocked);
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
        comets.eventMultiplier = 3f;
        comets.eventMultiplierNameKey = "Over_Label_Combo";
        LevelScene.Load(new[] { comets }, new[] { LevelScene.Wave("Boss", WaveType.Boss, Boss("Boss")) });

        Assert.True(LevelScene.Until(() => Object.FindObjectOfType<CometLauncherScript>() != null));
        Assert.Equal(3f, PlayerScene.Score.WaveBonus);
        Assert.Equal(I18n.GetString("Over_Label_Combo"), PlayerScene.Score.WaveBonusType);
        PlayerScene.Frames(600);
        Assert.Equal("Comets", CurrentWave().wave.name);
        Assert.True(Object.FindObjectsOfType<MoveScript>().Length >= 2);

        // 20 s after its last rock the launcher is gone, and so is the event.
        Assert.True(LevelScene.Until(() => CurrentWave()?.wave.name == "Boss", 1200));
        Assert.Null(Object.FindObjectOfType<CometLauncherScript>());
        Assert.Equal(1f, PlayerScene.Score.WaveBonus);
        Assert.Equal(string.Empty, PlayerScene.Score.WaveBonusType);
        Assert.Empty(Engine.Exceptions);
    }
}
