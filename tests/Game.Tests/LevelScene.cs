using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The Game scene with its run (PlayerScene's objects plus the level's): the wave bank, the cargo in the enemies bank,
/// the backdrops (bank "Env1", "Env2"; special "Intro", "Boss", "Loop") and their loader, the hyperspace effects, the
/// game over panel under PlayerScene's GameUI and the LevelGenerator with the boss waves (none
/// without them) offering three upgrades. Env2 has plasma jets; Boss doubles the score. Load boots on an empty save;
/// Fight brings a boss prefab on screen in the run's second level.
/// </summary>
public static class LevelScene
{
    public static LevelGenerator Generator { get; private set; }

    public static BackgroundLoaderScript Backdrops { get; private set; }

    public static GameOverPanel GameOver { get; private set; }

    static readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-level-" + Environment.ProcessId);

    /// <summary>The run's menu parameters: the seed (1 by default), run 1, scores saved, cargos allowed.</summary>
    public static void PlainRun(int seed = 1)
    {
        LevelGeneratorParameters.SetGameParameters(seed, 1, true, false, WeaponEnum.SMG, WeaponEnum.None, true, false, null);
    }

    /// <summary>Boots, sets the parameters (PlainRun by default), loads the Game scene; the ship has started.</summary>
    public static PlayerScript Load(Wave[] bank, Wave[] bosses, Action<LevelGenerator> setup = null, Action parameters = null)
    {
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
        MenuScene.Boot(Directory.CreateDirectory(dataPath).FullName);
        (parameters ?? (() => PlainRun()))();
        Engine.Frame(PlayerScene.Step);
        Register(bank, bosses, setup);
        SceneManager.LoadScene("Game");
        return PlayerScene.Drive();
    }

    public static void Register(Wave[] bank, Wave[] bosses, Action<LevelGenerator> setup = null)
    {
        PlayerScene.Register(() => Build(bank, bosses, setup));
    }

    /// <summary>Frames until the condition holds (false after the limit).</summary>
    public static bool Until(Func<bool> condition, int limit = 3000)
    {
        for (int i = 0; i < limit && !condition(); i++)
        {
            Engine.Frame(PlayerScene.Step);
        }
        return condition();
    }

    public static Wave Wave(string name, WaveType type, params GameObject[] enemies)
    {
        var wave = new Wave { name = name, waveType = type };
        wave.elements = enemies.Select(e => new WaveElement { prefab = e, position = e.transform.position }).ToArray();
        return wave;
    }

    /// <summary>A standing enemy (100 hp) at (5, 3).</summary>
    public static GameObject Boss(string name)
    {
        return EnemyBuilder.PathEnemy(name, new Vector3(5f, 3f), 100f, 1f, EnemyBuilder.Point(0f, 0f, 999f));
    }

    /// <summary>Boss waves of a standing enemy each.</summary>
    public static Wave[] Bosses(params string[] names)
    {
        return names.Select(n => Wave(n, WaveType.Boss, Boss(n))).ToArray();
    }

    /// <summary>
    /// The run's second level, whose wave is the boss alone (the first one's is a scout, shot down at once, so the
    /// ship jumps as in a run; no upgrade choice); frames until the boss has arrived on screen.
    /// </summary>
    public static T Fight<T>(T prefab, int run = 1, System.Action build = null) where T : BossScript
    {
        GameObject scout = EnemyBuilder.PathEnemy("Scout", new Vector3(5f, 3f), 1f, 1f, EnemyBuilder.Point(0f, 0f, 999f));
        Load(new Wave[0], new[] { Wave("Scout", WaveType.Boss, scout), Wave("Boss", WaveType.Boss, prefab.gameObject) }, generator =>
        {
            generator.wavesPerLevel = 0;
            generator.upgradePrefab = null;
            build?.Invoke();
            new GameObject("Music").AddComponent<MusicPlayer>().gameMusicAsset = new FMODAsset { name = "game", path = "event:/Music/Game" };
        }, () => LevelGeneratorParameters.SetGameParameters(1, run, true, false, WeaponEnum.SMG, WeaponEnum.None, true, false, null));
        Assert.True(Until(() => Object.FindObjectOfType<EnemyScript>() != null));
        Object.FindObjectOfType<EnemyScript>().Health.Kill(null);
        T boss = null;
        Assert.True(Until(() => (boss = Object.FindObjectOfType<T>()) != null && boss.WasOnScreen));
        return boss;
    }

    static BackgroundScript Backdrop(string name, bool special = false)
    {
        GameObject prefab = PlayerScene.Prefab(name, "Untagged");
        prefab.AddComponent<SpriteRenderer>();
        BackgroundScript backdrop = prefab.AddComponent<BackgroundScript>();
        backdrop.isSpecial = special;
        return backdrop;
    }

    /// <summary>A backdrop whose plasma jets burst every half second.</summary>
    static BackgroundScript PlasmaBackdrop(string name)
    {
        GameObject prefab = PlayerScene.Prefab(name, "Untagged");
        prefab.AddComponent<SpriteRenderer>();
        Environnement06Script backdrop = prefab.AddComponent<Environnement06Script>();
        backdrop.halos = new List<Transform>();
        backdrop.plasmaJet01Position = PlayerScene.Prefab("Jet1", "Untagged", prefab).transform;
        backdrop.plasmaJet02Position = PlayerScene.Prefab("Jet2", "Untagged", prefab).transform;
        backdrop.plasmaJet01Rate = backdrop.plasmaJet02Rate = 0.5f;
        return backdrop;
    }

    static void Build(Wave[] bank, Wave[] bosses, Action<LevelGenerator> setup)
    {
        Object.FindObjectOfType<Camera>().gameObject.AddComponent<CC_RGBSplit>();
        EnemyBuilder.BulletManager("bullet");

        var waves = new GameObject("Waves").AddComponent<WaveBank>();
        waves.dataName = "Waves";
        waves.sources = bank.ToList();

        var enemies = new GameObject("Enemies").AddComponent<EnemiesPrefabsBank>();
        enemies.dataName = "Enemies";
        enemies.sources = new List<EnemyType> { EnemyBuilder.Cargo("Cargo", ShipEnum.Cargo), EnemyBuilder.Cargo("CargoDouble", ShipEnum.CargoDouble) };

        var backdrops = new GameObject("Backgrounds").AddComponent<BackgroundBank>();
        backdrops.dataName = "Backgrounds";
        backdrops.sources = new List<BackgroundScript> { Backdrop("Env1"), PlasmaBackdrop("Env2") };
        Backdrops = new GameObject("Background").AddComponent<BackgroundLoaderScript>();
        Backdrops.introBackground = Backdrop("Intro", true);
        Backdrops.bossBackground = Backdrop("Boss", true);
        Backdrops.bossBackground.backgroundScoreMultipler = 2f;
        Backdrops.bossBackground.backgroundMultiplerNameKey = "Over_Label_Loop";
        Backdrops.loopBackground = Backdrop("Loop", true);
        Backdrops.firstEnv = "Env1";

        // The hyperspace runs on its lightspeed layer; Env2's plasma jets last.
        SpecialEffectScript lightspeed = PlayerScene.Effect("Lightspeed", false);
        lightspeed.gameObject.AddComponent<BackgroundScrollingScript>().speed = 1f;
        List<SpecialEffectScript> effects = Object.FindObjectOfType<SpecialEffectsBank>().sources;
        effects.Add(lightspeed);
        foreach (string jet in new[] { "PlasmaJet", "PlasmaJet02" })
        {
            SpecialEffectScript effect = PlayerScene.Effect(jet, false);
            effect.GetComponent<SimpleAnimator>().destroyAtEnd = false;
            effects.Add(effect);
        }

        GameOver = BuildGameOver(Object.FindObjectOfType<GameUI>().transform);

        if (bosses == null)
        {
            return;
        }
        var generator = new GameObject("Level");
        Generator = generator.AddComponent<LevelGenerator>();
        Generator.bossWaves = bosses;
        Generator.wavesPerLevel = 1;
        Generator.cargosPerLevel = 0;
        Generator.gameOverPanel = GameOver;
        Generator.upgradePrefab = PlayerScene.UpgradePrefab();
        setup?.Invoke(Generator);
    }

    /// <summary>
    /// The game over panel as its prefab holds it, inactive: buttons sliding in, linked top to bottom (Restart selected),
    /// views fading in, the sliders, the score panel.
    /// </summary>
    static GameOverPanel BuildGameOver(Transform parent)
    {
        GameOverPanel panel = MenuScene.Panel<GameOverPanel>("GameOver", parent);
        panel.gameObject.SetActive(false);
        panel.scoresPanel = MenuScene.ScorePanel(parent);
        PlayerScene.Buttons(panel.restartButton, panel.scoresButton, panel.menuButton);
        foreach (UIWidget button in new[] { panel.restartButton, panel.scoresButton, panel.menuButton })
        {
            PlayerScene.Child<UILabel>(button.gameObject, "Label");
        }
        panel.scoreView.gameObject.AddComponent<TweenAlpha>();
        panel.sliderView.gameObject.AddComponent<TweenAlpha>();
        panel.recapView.gameObject.AddComponent<TweenScale>();
        panel.sliderProgress = PlayerScene.Child<UISlider>(panel.sliderView.gameObject, "Progress");
        panel.sliderThumb = PlayerScene.Child<UISlider>(panel.sliderView.gameObject, "Thumb");
        return panel;
    }
}
