/*
 * The tests drive the Menu, Challenge, Tutorial, Debug and Game scenes through simulated keys,
 * button calls and timed runs. They then check labels, the scene that is active and what
 * GameSaveHandler has stored. Scenes are registered as builder callbacks that create only the
 * objects each test needs. MenuBanks supplies one dummy wave and two Bomber marks, from which
 * arenas and challenges are built. Scene loading, key presses and the menu come from
 * StartMenuScene, PlayerScene and EnemyBuilder. Each flow ends by asserting that Engine.Exceptions
 * is empty, so an exception logged anywhere fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenrirex.Steredenn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static EnemyBuilder;
using Object = UnityEngine.Object;

/// <summary>
/// Arena, challenges, tutorial and debug menu from their MonoBehaviours: the arena and challenge menus, the Challenge
/// scene's ChallengeScript, the tutorial's steps, ControlsPanel's tutorial key, the debug launcher and its counters.
/// </summary>
public class ChallengeTests : StartMenuScene
{
    /// <summary>
    /// Registers the Challenge scene: PlayerScene's objects (ship, banks, score, GameUI), the ChallengeScript and its
    /// hidden result panel with its two buttons, then what rest adds.
    /// </summary>
    static void RegisterChallenge(Action rest = null)
    {
        // The callback runs when the scene named "Challenge" is built, after PlayerScene's own
        // objects exist, so GameUI can be found to parent the panel.
        PlayerScene.Register(() =>
        {
            var over = Panel<ChallengeOverPanel>("Challenge over", Object.FindObjectOfType<GameUI>().transform);
            PlayerScene.Buttons(over.retryButton, over.menuButton);
            // The panel starts hidden; the tests then wait for ChallengeScript to show it as the
            // sign that the challenge ended.
            over.gameObject.SetActive(false);
            new GameObject("Challenge").AddComponent<ChallengeScript>().challengeOverPanel = over;
            rest?.Invoke();
        }, "Challenge");
    }

    /// <summary>
    /// Looked up on each use, because every scene load replaces the panel object.
    /// </summary>
    static ChallengeOverPanel Over => Object.FindObjectOfType<ChallengeOverPanel>();

    /// <summary>A label's text without NGUI's colour tags.</summary>
    static string Plain(string text) => System.Text.RegularExpressions.Regex.Replace(text, @"\[[0-9A-Fa-f]{6}\]|\[-\]", string.Empty);

    /// <summary>A standing 1-hp pirate at (5, 0), worth 50 points.</summary>
    static GameObject Dummy() => PathEnemy("Pirates_Dummy", new Vector3(5f, 0f), 1f, 0f, Point(0f, 0f, 1000f));

    /// <summary>
    /// The menu's banks: PlayerScene's weapons and effects, the wave bank with one wave of a dummy, the enemies bank with
    /// the Bomber bosses MK-I and MK-II (3 hp, standing).
    /// </summary>
    static void MenuBanks()
    {
        PlayerScene.BuildBanks();
        var waves = new GameObject("Waves").AddComponent<WaveBank>();
        waves.dataName = "Waves";
        // A single wave named Dummy that places the standing pirate at (5, 0).
        waves.sources = new List<Wave> { new Wave { name = "Dummy", elements = new[] { new WaveElement { prefab = Dummy(), position = new Vector3(5f, 0f) } } } };
        var enemies = new GameObject("Enemies").AddComponent<EnemiesPrefabsBank>();
        enemies.dataName = "Enemies";
        // Marks 1 and 2 only, so arenas for other ships find no prefab, and Bomber MK-III and
        // above get none either.
        enemies.sources = new[] { 1, 2 }.Select(mark =>
        {
            var boss = Boss<BossScript>(ShipEnum.Bomber, Vector3.zero, 3f, new[] { Phase("p1") }, Point(0f, 0f, 999f));
            boss.markNumber = mark;
            boss.name = "Bomber MK" + mark;
            // The bank holds EnemyType components, not the BossScript.
            return boss.GetComponent<EnemyType>();
        }).ToList();
    }

    /// <summary>The tutorial's prompt bar: its tweened sprites and a grid of one prompt.</summary>
    static TutorialControlPanel Prompts()
    {
        var prompts = Panel<TutorialControlPanel>("Prompts", null);
        prompts.leftSprite.gameObject.AddComponent<TweenScale>();
        // rigthSprite is the panel's field name as written.
        prompts.rigthSprite.gameObject.AddComponent<TweenScale>();
        prompts.panelWidget.gameObject.AddComponent<TweenAlpha>();
        prompts.controlGrid = Child<UIGrid>("Grid", prompts);
        Child<UISprite>("Prompt", prompts.controlGrid);
        return prompts;
    }

    DebugMenuScript LoadDebug(GameObject enemy)
    {
        DebugMenuScript debug = null;
        // The builder runs when the Debug scene loads, so debug stays null until Load returns.
        Load("Debug", () =>
        {
            PlayerScene.BuildBanks();
            debug = Panel<DebugMenuScript>("Debug");
            foreach (string toggle in new[] { "cinemaModeToggle", "resetSaveToggle", "resetSettingsToggle", "godModeToggle" })
            {
                // The toggles are set through reflection on public fields named by these strings.
                // Renaming a field makes GetField return null and this line throw.
                typeof(DebugMenuScript).GetField(toggle).SetValue(debug, Child<UIToggle>(toggle, debug));
            }
            // The debug menu's boss list holds only the given enemy, which is why its label shows
            // that enemy.
            debug.bosses = new List<GameObject> { enemy };
        });
        return debug;
    }

    [Fact]
    public void AnUnlockedBossIsFoughtWithTheChosenWeaponAndTheArenaComesBackWithTheResult()
    {
        // MK-I is only met, so it shows as locked; MK-II is defeated, so it shows as unlocked and
        // can be played.
        GameSaveHandler.Save.unlocks.UnlockBossEncounter(ShipEnum.Bomber, 1);
        GameSaveHandler.Save.unlocks.UnlockBossDefeat(ShipEnum.Bomber, 2);
        LoadMenu(true, MenuBanks);
        RegisterChallenge();
        Run(1f);
        Press(KeyCode.Space);
        Run(3f);
        Press(KeyCode.DownArrow);
        // Space leaves the start screen, and one Down lands on the arena button.
        Assert.Equal(menu.arenaButton.gameObject, UICamera.selectedObject);
        Press(KeyCode.Return);
        Run(2.5f);

        // Bomber MK-I, met but locked; then MK-II, unlocked.
        var arena = (ArenaBossPanel)menu.arenaPanel;
        // The counter runs over all 13 arenas; the continue button stays hidden while the selected
        // boss is locked.
        Assert.Equal(new[] { "BOMBER", "MK-I", "(LOCKED)", "[1/13]" }, new[] { arena.bossTypeLabel.text, arena.bossMarkLabel.text, arena.bossStatusLabel.text, arena.indexLabel.text });
        Assert.False(arena.continueButton.IsVisible());
        Press(KeyCode.RightArrow);
        Assert.Equal(new[] { "MK-II", "(UNLOCKED)", "[2/13]" }, new[] { arena.bossMarkLabel.text, arena.bossStatusLabel.text, arena.indexLabel.text });
        Assert.Equal("\"ITS BOMBS FALL FASTER THAN YOU FLY\"", arena.bossCatchphraseLabel.text);
        // No run has been completed yet, so no best time is appended.
        Assert.Equal("BEST: ONE WEAPON [NO] - TWO WEAPONS [NO]", Plain(arena.bossStatsLabel.text));
        Assert.True(arena.continueButton.IsVisible());

        // The SMG alone, then the fight.
        Press(KeyCode.Return);
        Run(1f);
        Assert.Equal("SMG", arena.weaponsPanel.firstWeaponPreviewLabel.text);
        Press(KeyCode.Return);
        // Until polls frame by frame up to the given count and returns whether the condition came
        // true.
        Assert.True(LevelScene.Until(() => SceneManager.GetActiveScene().name == "Challenge", 300));
        PlayerScene.Drive();
        // X is held for the whole fight and released only after the result panel appears.
        Engine.PressKey(KeyCode.X);
        Assert.True(LevelScene.Until(() => Over != null && Over.gameObject.activeSelf, 1200));
        Engine.ReleaseKey(KeyCode.X);
        Assert.Equal("[ED9301]CHALLENGE COMPLETE[-]", Over.resultLabel.text);
        Assert.Equal("\"BOMBER MK-II\"", Over.challengeLabel.text);
        // 10/10 HP means the ship took no damage against the standing boss.
        Assert.EndsWith("10/10 HP", Over.dataLabel.text);
        Assert.Equal(new[] { "SMG", "NONE" }, new[] { Over.firstWeaponNameLabel.text, Over.secondWeaponNameLabel.text });
        // Arena index 1 is Bomber MK-II, the fight that was just played.
        ArenaResult result = GameSaveHandler.Save.GetArenaResult(ChallengeBanks.GetArenas()[1]);
        // One weapon was chosen, so only the one-weapon completion is recorded, with a positive
        // time.
        Assert.True(result.completedOneWeapon && !result.completedTwoWeapons && result.time > 0f);

        // Menu: the arena panel is back, with the best result.
        Run(1f);
        // Selects the menu button directly instead of navigating to it.
        UICamera.selectedObject = Over.menuButton.gameObject;
        Press(KeyCode.Return);
        Assert.True(LevelScene.Until(() => SceneManager.GetActiveScene().name == "Menu", 120));
        Run(2f);
        arena = (ArenaBossPanel)menu.arenaPanel;
        Assert.True(arena.gameObject.activeSelf);
        Press(KeyCode.RightArrow);
        // The best time now follows the flags.
        Assert.Equal("BEST: ONE WEAPON [YES] - TWO WEAPONS [NO] - " + UITextTransformer.TimeToText(result.time), Plain(arena.bossStatsLabel.text));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ResultsOfAnEarlierSessionShowAgainAfterARestart()
    {
        GameSaveHandler.Save.unlocks.UnlockBossDefeat(ShipEnum.Bomber, 1);
        LoadMenu(true, MenuBanks);
        // Marks arena 0 completed with one weapon in 42 seconds.
        GameSaveHandler.Save.SetArenaResult(ChallengeBanks.GetArenas()[0], true, 42f, 1);
        GameSaveHandler.Save.SetChallengeResult(ChallengeBanks.GetChallenges()[0], true, 30f, 100, 5f, 1);
        // Saves to storage so that the restart reads these results back.
        GameSaveHandler.SaveGame();

        // The banks build the arenas and challenges again in the new session.
        Restart();
        // The menu opens straight on the arena panel instead of the start screen.
        StartPanel.SubViewToRestore = StartPanel.RestorableSubView.Arena;
        LoadMenu(true, MenuBanks);
        Run(2f);
        var arena = (ArenaBossPanel)menu.arenaPanel;
        Assert.Equal("BEST: ONE WEAPON [YES] - TWO WEAPONS [NO] - " + UITextTransformer.TimeToText(42f), Plain(arena.bossStatsLabel.text));
        // The rebuilt arena still matches the one saved entry, and loading adds no second entry.
        Assert.Single(GameSaveHandler.Save.arenas);

        // The second load opens on the challenge list and shows the challenge result saved before
        // the restart.
        StartPanel.SubViewToRestore = StartPanel.RestorableSubView.Challenge;
        LoadMenu(true, MenuBanks);
        Run(2f);
        var list = (ChallengePanel)menu.challengesPanel;
        Assert.Equal("COMPLETED 1/6", list.completedLabel.text);
        Assert.True(list.challengeLineWidgets[0].statusOnSprite.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AChallengeFromTheListFailedByDeathSavesItsResult()
    {
        StartPanel.SubViewToRestore = StartPanel.RestorableSubView.Challenge;
        LoadMenu(true, MenuBanks);
        // The extra shot spawned in the Challenge scene kills the ship before it can play.
        RegisterChallenge(() => PlayerScene.EnemyShot(new Vector3(-3f, 0f, 0f), 10f));
        Run(2f);
        var list = (ChallengePanel)menu.challengesPanel;
        Assert.True(list.gameObject.activeSelf);
        Assert.Equal("COMPLETED 0/6", list.completedLabel.text);
        Assert.Equal("SMG - SHOTGUN - 3HP\n[[F2A400]TIME <= 60[-]]", list.challengeLineWidgets[1].contentLabel.text);
        Assert.Equal("1/2", list.pageLabel.text);
        Press(KeyCode.RightArrow);
        Assert.Equal("2/2", list.pageLabel.text);
        Press(KeyCode.LeftArrow);
        Assert.Equal("1/2", list.pageLabel.text);

        // Down moves from the first line to the second, so the challenge played is challenges[1].
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
        Run(1f);
        Assert.Equal("Challenge", SceneManager.GetActiveScene().name);
        Run(0.5f);

        Assert.Null(Object.FindObjectOfType<PlayerScript>());
        Assert.Equal("[DB3D3D]CHALLENGE FAILED[-]", Over.resultLabel.text);
        Assert.Equal("\"AGAINST THE CLOCK\"", Over.challengeLabel.text);
        // The ship died in its first second, which gives time 00:00 and no HP left.
        Assert.Equal("TIME 00:00   0/10 HP", Over.dataLabel.text);
        ChallengeResult result = GameSaveHandler.Save.challenges.Single();
        Assert.Equal(ChallengeBanks.GetChallenges()[1].title, result.challengeId);
        Assert.False(result.completed);
        // A failed run is saved anyway, with 0 HP.
        Assert.Equal(0f, result.hp);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTutorialTeachesWithSubmitAndTheDummiesInOrderThenSavesAndLoadsGame()
    {
        TutorialTextPanel text = null;
        TutorialControlPanel prompts = null;
        EnemyScript red = null, yellow = null, purple = null;
        // An empty Game scene lets the tutorial's final load succeed.
        Engine.RegisterScene("Game", () => { });
        PlayerScene.Register(() =>
        {
            // The submit button wakes before the panel hides it.
            ButtonPadWidget submit = PadButton("Submit", new GameObject("Tutorial UI").transform);
            text = Panel<TutorialTextPanel>("Text", submit.transform.parent);
            text.submitButton = submit;
            text.leftSprite.gameObject.AddComponent<TweenScale>();
            text.rightSprite.gameObject.AddComponent<TweenScale>();
            text.panelSprite.gameObject.AddComponent<TweenAlpha>();
            text.avatarSprite.gameObject.AddComponent<TweenAlpha>();
            prompts = Prompts();

            // The steps under their parent, the dummies in a row in front of the ship.
            var steps = new GameObject("Steps");
            var damages = Child<TutorialStepDamages>("Damages", steps.transform);
            damages.startKey = "Tutorial_Damages_1";
            damages.controls.Add(DynamicButton.ActionButton.Action1);
            // Each dummy is a standing 1-hp pirate spawned on the x axis in front of the ship at x
            // = 0, 2 and 4.
            EnemyScript Ship(string name, float x) => PlayerScene.Spawn(PathEnemy(name, Vector3.zero, 1f, 0f, Point(0f, 0f, 1000f)), new Vector3(x, 0f)).GetComponent<EnemyScript>();
            damages.enemy1red = red = Ship("Red", 0f);
            damages.enemy2yellow = yellow = Ship("Yellow", 2f);
            damages.enemy3purple = purple = Ship("Purple", 4f);
            var ready = Child<TutorialStepReady>("Ready", steps.transform);
            ready.warningKey = "Tutorial_Ready_Warning";
            ready.endKey = "Tutorial_Ready_End";
        }, "Tutorial");
        SceneManager.LoadScene("Tutorial");
        PlayerScript player = PlayerScene.Drive();
        Run(1f);
        Assert.Equal("THREE PIRATE DUMMIES AHEAD.\nCONFIRM WHEN YOU ARE READY.", Plain(text.label.text));
        Assert.True(text.submitButton.gameObject.activeSelf);
        Assert.True(prompts.container.gameObject.activeSelf);

        // Confirmed, the shields stay up a while, then the dummies go down one by one.
        Press(KeyCode.Return);
        // Shots fired while the shields text is up leave all three dummies standing, as the next
        // assertion checks.
        PlayerScene.Hold(KeyCode.X, 30);
        Run(0.3f);
        Assert.StartsWith("SHIELDS", Plain(text.label.text));
        Assert.True(red != null && yellow != null && purple != null);
        Engine.PressKey(KeyCode.X);
        // The comparison uses Unity's == null, which is true once a destroyed dummy is gone; the
        // nearest one falls first.
        Assert.True(LevelScene.Until(() => red == null, 300));
        Assert.True(yellow != null && purple != null);
        Assert.True(LevelScene.Until(() => yellow == null, 300));
        Assert.True(purple != null);
        Assert.True(LevelScene.Until(() => purple == null, 300));
        Engine.ReleaseKey(KeyCode.X);
        Run(2f);
        Assert.StartsWith("GREAT SHOOTING", Plain(text.label.text));
        Press(KeyCode.Return);

        // The ready step: prompts off, controls locked, the alarm's texts, then the run.
        Run(1f);
        Assert.False(prompts.container.gameObject.activeSelf);
        Run(2f);
        Assert.True(player.ControlsLocked);
        Run(4f);
        Assert.Equal("ALERT! PIRATE FLEET INCOMING!", Plain(text.label.text));
        // The flag is still false while the alarm text shows; only the move to Game sets it.
        Assert.False(GameSaveHandler.Save.game.tutorialDone);
        Run(5f);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        GameSaveHandler.CloseSave();
        // Closing and reloading the save proves the flag was written to storage, not just set in
        // memory.
        GameSaveHandler.LoadSave();
        Assert.True(GameSaveHandler.Save.game.tutorialDone);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CtrlOnTheControlsPanelFadesAndLoadsTheTutorial()
    {
        ControlsPanel panel = null;
        Engine.RegisterScene("Tutorial", () => { });
        // The Controls popover is built in the Menu scene and registered to open on demand.
        Load("Menu", () => panel = Popover<ControlsPanel>("Controls", null, true));
        UICamera.selectedObject = panel.gameObject;
        panel.Show();
        Run(0.5f);

        // Ctrl fades the panel out first; the load to Tutorial comes 1.5 seconds later.
        Press(KeyCode.LeftControl);
        Run(1f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Run(1.5f);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PlayNormalLoadsGameWithTheChosenWeaponsAndLevel()
    {
        LevelGeneratorParameters parameters = null;
        // The parameters object is captured when the Game scene is built, so its values can be
        // checked after the load.
        Engine.RegisterScene("Game", () => parameters = Object.FindObjectOfType<LevelGeneratorParameters>());
        DebugMenuScript debug = LoadDebug(Dummy());
        Assert.Equal("SMG", debug.weapon1Label.text);
        // This text is the label for an empty second slot.
        Assert.Equal("- aucune -", debug.weapon2Label.text);
        Assert.Equal("Dummy", debug.currentEnemyLabel.text);

        debug.NextWeapon1();
        debug.PreviousWeapon2();
        debug.NextGame();
        // NextGame raises the level from 1 to 2.
        Assert.Equal("2", debug.level.text);
        string weapon1 = debug.weapon1Label.text, weapon2 = debug.weapon2Label.text;
        debug.PlayNormal();
        Run(0.6f);

        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        // Display names from the bank are compared, because the menu holds weapon enums while the
        // labels show names.
        Assert.Equal(weapon1, WeaponBank.GetWeapon(parameters.weapon1).displayName);
        Assert.Equal(weapon2, WeaponBank.GetWeapon(parameters.weapon2).displayName);
        Assert.Equal(2, parameters.level);
    }

    [Fact]
    public void PlayBossFightsTheChosenEnemyInTheDebugChallengeAndSavesNothing()
    {
        DebugMenuScript debug = LoadDebug(Dummy());
        Assert.Equal("Enemy", debug.typeLabel.text);
        RegisterChallenge();
        debug.PlayBoss();
        PlayerScript player = PlayerScene.Drive();
        Assert.Equal("Challenge", SceneManager.GetActiveScene().name);
        // The Challenge scene places the ship at x = -4.
        Assert.Equal(-4f, player.transform.position.x);

        // Sixty frames of fire are enough to destroy the 1-hp dummy.
        PlayerScene.Hold(KeyCode.X, 60);
        Run(0.5f);
        Assert.True(Over.gameObject.activeSelf);
        Assert.Equal("[ED9301]CHALLENGE COMPLETE[-]", Over.resultLabel.text);
        Assert.Equal("\"DEBUG MODE\"", Over.challengeLabel.text);
        // A debug run is labelled DEBUG MODE, and neither challenge nor arena results are saved.
        Assert.Empty(GameSaveHandler.Save.challenges);
        Assert.Empty(GameSaveHandler.Save.arenas);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ResetSettingsTickedAloneResetsTheSettingsAndKeepsTheResults()
    {
        GameSaveHandler.Save.game.bestLevel = 3;
        GameSaveHandler.Settings.musicVolume = 0.25f;
        // Both values are written to storage before the debug menu runs.
        GameSaveHandler.SaveGame();
        Engine.RegisterScene("Menu", () => { });
        DebugMenuScript debug = LoadDebug(Dummy());
        debug.resetSettingsToggle.value = true;
        debug.PlayMenu();
        Run(0.6f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        GameSaveHandler.LoadSave();
        // The music volume returns to its default of 1, while bestLevel, a game result, keeps its
        // value.
        Assert.Equal(1f, GameSaveHandler.Settings.musicVolume);
        Assert.Equal(3, GameSaveHandler.Save.game.bestLevel);
    }

    [Fact]
    public void CountersShowTheFramerateAndTheBulletsEveryHalfSecond()
    {
        SteredennGameScript game = null;
        Load("Game", () =>
        {
            game = new GameObject("Game").AddComponent<SteredennGameScript>();
            game.fpsCounter = Child<UILabel>("FPS", game);
            game.bulletCounter = Child<UILabel>("Bullets", game);
            // The first bullet is on the Bullets layer, so the first update counts 1 at 60 frames
            // a second.
            Bullet(new Vector3(1f, 1f, 0f));
        });
        Assert.Equal("060 FPS", game.fpsCounter.text);
        Assert.Equal("001 Bullets", game.bulletCounter.text);

        // A second bullet, and one that is not on the Bullets layer: counted half a second later.
        Bullet(new Vector3(2f, 2f, 0f));
        // A collider on the default layer, which the bullet count leaves out.
        new GameObject("Ship").AddComponent<CircleCollider2D>();
        // 14 frames of 1/30 s add up to about 0.467 s, just short of the half-second refresh, so
        // the labels still hold their old values.
        for (int i = 0; i < 14; i++)
        {
            Engine.Frame(1f / 30f);
        }
        Assert.Equal("001 Bullets", game.bulletCounter.text);
        // The 15th frame reaches 0.5 s, so the labels refresh to 30 FPS and two bullets; the Ship
        // collider is still not counted.
        Engine.Frame(1f / 30f);
        Assert.Equal("030 FPS", game.fpsCounter.text);
        Assert.Equal("002 Bullets", game.bulletCounter.text);

        static void Bullet(Vector3 position)
        {
            // The layer is set in the initializer so the object is on the Bullets layer before its
            // collider is added.
            var bullet = new GameObject("Bullet") { layer = LayerMask.NameToLayer("Bullets") };
            bullet.transform.position = position;
            bullet.AddComponent<CircleCollider2D>().radius = 0.1f;
        }
    }

    [Fact]
    public void ConditionsFailAtOnceOrAtTheEndAndOptionalOnesGiveStars()
    {
        RegisterChallenge();
        Engine.RegisterScene("Menu", () => { });
        ChallengeResult Play(bool shoot, params ChallengeEndCondition[] conditions)
        {
            // An SMG-only challenge with 3 HP and the given win conditions, started directly
            // without going through the menu.
            var challenge = new Challenge { title = string.Join(", ", conditions.Select(c => c.ToString())), startWeapon1 = WeaponEnum.SMG, startHp = 3, winConditions = conditions.ToList() };
            challenge.waves = new[] { new WaveFormat { waveFromUnity = new Wave { name = "Dummy", elements = new[] { new WaveElement { prefab = Dummy(), position = new Vector3(5f, 0f) } } } } };
            Challenge.LaunchChallenge(challenge);
            PlayerScene.Drive();
            if (shoot)
            {
                PlayerScene.Hold(KeyCode.X, 60);
            }
            Run(1f);
            Assert.True(Over.gameObject.activeSelf);
            // The HUD hides the score only when no condition checks the score.
            Assert.Equal(conditions.All(c => c.type != ChallengeEndConditionType.Score), GameUI.instance.hudView.IgnoreScore);
            // Loading Menu ends the scene; one frame later the result is read back from the save.
            SceneManager.LoadScene("Menu");
            Engine.Frame(1f / 60f);
            return GameSaveHandler.Save.GetChallengeResult(challenge);
        }
        ChallengeEndCondition Condition(ChallengeEndConditionType type, ChallengeEndConditionOperator op, float value, bool atTheEnd = false, bool optional = false)
        {
            return new ChallengeEndCondition { type = type, op = op, value = value, checkOnlyAtTheEnd = atTheEnd, optional = optional };
        }

        // Checked all along, the time fails the challenge as it passes, with the pirate still there; the score waits.
        ChallengeResult result = Play(false, Condition(ChallengeEndConditionType.Time, ChallengeEndConditionOperator.LessOrEqual, 0.5f),
            Condition(ChallengeEndConditionType.Score, ChallengeEndConditionOperator.GreaterOrEqual, 50f, true));
        Assert.False(result.completed);
        // Checked all along, the time condition fails once the run passes 0.5 s, within a few
        // frames; the score condition, checked only at the end, never decides.
        Assert.InRange(result.time, 0.5f, 0.55f);

        // Checked at the end: the pirate's 50 points; one star for the success and one per optional condition met.
        result = Play(true, Condition(ChallengeEndConditionType.Score, ChallengeEndConditionOperator.GreaterOrEqual, 50f, true),
            Condition(ChallengeEndConditionType.Shots, ChallengeEndConditionOperator.LessOrEqual, 1000f, false, true),
            Condition(ChallengeEndConditionType.Time, ChallengeEndConditionOperator.LessOrEqual, 0.1f, false, true));
        Assert.True(result.completed);
        Assert.Equal(50, result.score);
        // The success gives one star and the Shots condition a second; the run lasts longer than
        // 0.1 s, so the Time condition earns none.
        Assert.Equal(2, result.stars);

        // The dummy is worth 50 points, so a threshold of 51 fails when the run ends.
        result = Play(true, Condition(ChallengeEndConditionType.Score, ChallengeEndConditionOperator.GreaterOrEqual, 51f, true));
        Assert.False(result.completed);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ArenasAreTheBossPanelsThirteenFightsAndStayTheSameObjects()
    {
        Load("Menu", MenuBanks);
        List<Challenge> arenas = ChallengeBanks.GetArenas();
        Assert.Equal(new[] { "Bomber MK-I", "Bomber MK-II", "Bomber MK-III", "Bomber MK-IV", "Frigate MK-I", "Frigate MK-II", "Frigate MK-III",
            "Destroyer MK-I", "Destroyer MK-II", "Cruiser MK-I", "Carrier MK-I", "Battleship MK-I", "Mothership MK-I" }, arenas.Select(a => a.title));
        // Arenas start with 10 HP and have no win conditions.
        Assert.All(arenas, a => Assert.True(a.type == ChallengeType.Arena && a.startHp == 10 && a.winConditions.Count == 0));
        // Repeated calls return the same Challenge objects, not new copies.
        Assert.Same(arenas[1], ChallengeBanks.GetArenas()[1]);

        // One boss wave: the bank's prefab of that ship and mark, at (3, 0); none for a ship the bank lacks.
        WaveElement element = arenas[1].waves.Single().waveFromUnity.elements.Single();
        Assert.Equal(WaveType.Boss, arenas[1].waves[0].waveFromUnity.waveType);
        Assert.Equal(2, element.prefab.GetComponent<BossScript>().markNumber);
        Assert.Equal(new Vector3(3f, 0f), element.position);
        // Arena 4, Frigate MK-I, still gets a boss wave, but with a null prefab because MenuBanks
        // has no Frigate.
        Assert.Null(arenas[4].waves[0].waveFromUnity.elements[0].prefab);

        // The challenges: one per condition, unlocked a level apart.
        List<Challenge> challenges = ChallengeBanks.GetChallenges();
        // Each challenge has one condition, and the challenges follow the enum's values in order.
        Assert.Equal(Enum.GetValues(typeof(ChallengeEndConditionType)), challenges.Select(c => c.winConditions.Single().type).ToArray());
        // Challenge levels run from 1 to 6, one level apart.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, challenges.Select(c => c.level));
        Assert.Equal(6, ChallengeBanks.GetChallengesCount());
    }

    [Fact]
    public void ArenaBestTimeIsSetAndLoweredOnlyByACompletedRun()
    {
        var save = new GameSave();
        var arena = new Challenge();

        save.SetArenaResult(arena, false, 30f, 1);
        // A failed first run records no time, which reads as -1.
        Assert.Equal(-1f, save.GetArenaResult(arena).time);
        save.SetArenaResult(arena, true, 50f, 1);
        Assert.True(save.GetArenaResult(arena).completedOneWeapon);
        Assert.Equal(50f, save.GetArenaResult(arena).time);

        // A failed two-weapon try records the failure, not its shorter time.
        save.SetArenaResult(arena, false, 20f, 2);
        Assert.False(save.GetArenaResult(arena).completedTwoWeapons);
        Assert.Equal(50f, save.GetArenaResult(arena).time);
        save.SetArenaResult(arena, true, 40f, 2);
        Assert.True(save.GetArenaResult(arena).completedTwoWeapons);
        Assert.Equal(40f, save.GetArenaResult(arena).time);
        // A slower completed run leaves the best time of 40 in place.
        save.SetArenaResult(arena, true, 45f, 1);
        Assert.Equal(40f, save.GetArenaResult(arena).time);
    }

    [Fact]
    public void OnTheShortLastWeaponPageTheSlotStaysOnTheVisibleWeapon()
    {
        // Adding these two to the SMG makes four weapons, so the second page holds only the Laser.
        GameSaveHandler.Save.unlocks.UnlockWeapon(WeaponEnum.MachineGun, WeaponClass.Bullets);
        GameSaveHandler.Save.unlocks.UnlockWeapon(WeaponEnum.Laser, WeaponClass.Energy);
        ArenaWeaponsPanel panel = null;
        Load("Menu", () =>
        {
            PlayerScene.BuildBanks();
            panel = WeaponsPanel(3, null);
            panel.gameObject.SetActive(true);
        });
        var picks = new List<WeaponEnum>();
        panel.OnStartChallenge += (p, boss, w1, w2) => picks.AddRange(new[] { w1, w2 });
        UICamera.selectedObject = panel.gameObject;
        panel.Show();
        Run(0.5f);

        // Page 1: SMG (first weapon), MachineGun, Shotgun; page 2: Laser alone, the other slots hidden.
        Press(KeyCode.DownArrow);
        Press(KeyCode.RightArrow);
        Press(KeyCode.DownArrow);
        // The slot below the Laser is hidden, so the selection stays on the Laser.
        Assert.False(panel.weaponSlotWidgets[1].gameObject.activeSelf);
        // Left Alt puts the selected weapon in the second slot.
        Press(KeyCode.LeftAlt);
        Assert.Equal("LASER", panel.secondWeaponPreviewLabel.text);

        Press(KeyCode.Return);
        // The event passes the first and second weapons, here the SMG and the Laser.
        Assert.Equal(new[] { WeaponEnum.SMG, WeaponEnum.Laser }, picks);
    }

    [Fact]
    public void PromptBarIsOffHalfASecondAfterHide()
    {
        TutorialControlPanel prompts = null;
        Load("Tutorial", () =>
        {
            prompts = Prompts();
        });
        // The prompt bar starts switched off.
        Assert.False(prompts.container.gameObject.activeSelf);

        prompts.ShowControls(new List<DynamicButton.ActionButton> { DynamicButton.ActionButton.Action1 });
        Assert.True(prompts.container.gameObject.activeSelf);
        prompts.Hide();
        // Hide turns the bar off only after a fade, so 0.6 s is run before the check.
        Run(0.6f);
        Assert.False(prompts.container.gameObject.activeSelf);
    }
}
