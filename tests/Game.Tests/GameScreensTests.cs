/*
 * Each test drives the game's UI through simulated frames and key presses, then checks labels,
 * sprite names, widget alphas and active flags at known times after an action. Timings are given
 * in seconds and turned into 60 Hz frames by Run, so the waits are chosen to land just before or
 * just after a transition. The shared GameUI singleton is read through the UI property after a
 * scene has been loaded, and every test ends by asserting that the engine recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The in-game screens of the Game scene (PlayerScene's GameUI): the HUD, the pickup pop-ups, the level starter, the
/// warning bands, the victory, the pause panel and cinema mode; in a run (LevelScene) the game over panel and the saved
/// results; the seeded run's panel in the menu. Driven by engine frames and keys.
/// </summary>
public class GameScreensTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so resetting the engine here gives each test a
    /// fresh world and an empty exception list.
    /// </summary>
    public GameScreensTests()
    {
        Engine.Reset();
    }

    /// <summary>
    /// CinemaMode is a static setting, so a test that turns it on would hide the HUD in later tests
    /// unless it is switched back off here.
    /// </summary>
    public void Dispose()
    {
        GameSettings.CinemaMode = false;
    }

    /// <summary>
    /// Rounds to whole 60 Hz frames: 0.9 s gives 54 frames, 0.25 s gives 15, and 2.5 s gives 150.
    /// </summary>
    static void Run(float seconds)
    {
        PlayerScene.Frames((int)Math.Round(seconds * 60f));
    }

    /// <summary>
    /// Only valid after a scene load has created the GameUI instance, because it returns whatever
    /// singleton is current.
    /// </summary>
    static GameUI UI
    {
        get { return GameUI.instance; }
    }

    /// <summary>
    /// Reads the UIWidget alpha on the block's own object, which is the value the HUD fades between
    /// 0 and 1.
    /// </summary>
    static float Alpha(GameUIBlockWidget block)
    {
        return block.GetComponent<UIWidget>().alpha;
    }

    /// <summary>
    /// Returns the sprite names of the enabled health cells only, in hierarchy order, so disabled
    /// cells beyond the ship's health do not count.
    /// </summary>
    static string[] Cells()
    {
        return UI.hudView.healthBlock.GetComponentsInChildren<UISprite>().Where(c => c.enabled).Select(c => c.spriteName).ToArray();
    }

    [Fact]
    public void HudShowsASecondAfterStartAndFollowsHealthScoreAndWeapons()
    {
        PlayerScript player = PlayerScene.Load(WeaponEnum.Shotgun, () => new GameObject("Shower").AddComponent<GameUIShower>());
        GameUIHUDWidget hud = UI.hudView;
        // At 54 frames the HUD is still transparent, and by 114 frames every block is fully shown,
        // which brackets the one-second delay.
        Run(0.9f);
        Assert.Equal(0f, Alpha(hud.healthBlock));
        Run(1f);
        Assert.All(new[] { hud.healthBlock, hud.cooldownBlock, hud.firstWeaponBlock, hud.secondWeaponBlock, hud.globalScoreBlock, hud.waveScoreBlock },
            block => Assert.Equal(1f, Alpha(block)));
        // Only the first three cells are compared, because the ship may have more cells than
        // these.
        Assert.Equal(new[] { "Health_Important", "Health_Important", "Health_Important" }, Cells().Take(3));

        // A hit redraws the cells 0.1 s later.
        PlayerScene.EnemyShot(player.transform.position, 1f);
        // Three frames is less than the redraw delay, so the third cell must still be full at this
        // point.
        PlayerScene.Frames(3);
        Assert.Equal("Health_Important", Cells()[2]);
        Run(0.1f);
        Assert.Equal(new[] { "Health_Important", "Health_Important", "Health_Empty" }, Cells());

        // Committed points count the total up from the previous one; the multiplier follows the combo.
        GameUIScoreWidget score = UI.scoreView;
        PlayerScene.Score.AddPoints(300);
        PlayerScene.Score.CommitScore(new LevelScore());
        Run(0.25f);
        // At 15 frames the label must lie strictly between 1 and Total − 1, which proves the total
        // counts up instead of jumping to its final value.
        long shown = long.Parse(score.scoreLabel.text);
        Assert.InRange(shown, 1, PlayerScene.Score.Total - 1);
        Run(0.5f);
        Assert.Equal(PlayerScene.Score.Total.ToString(), score.scoreLabel.text);
        Assert.Equal("x" + PlayerScene.Score.Combo, score.waveMultiplierLabel.text);

        // The wave type banner 0.75 s after the change, the event banner with its bonus.
        PlayerScene.Score.SetWaveType(ScoreWaveType.Boss);
        PlayerScene.Score.SetEventMultiplier(1.25f, "Meteors");
        // 1.2 s is past the 0.75 s banner delay, and the following 4 s is long enough for the type
        // banner to fade out again.
        Run(1.2f);
        Assert.Equal("BOSS", score.typeWidget.typeLabel.text);
        Assert.Equal(1f, Alpha(score.typeWidget.block));
        Assert.Equal("METEORS", score.eventWidget.typeLabel.text);
        // The event multiplier of 1.25 is shown as its bonus over one, which is "+25%".
        Assert.Equal("+25%", score.eventWidget.bonusLabel.text);
        Run(4f);
        Assert.Equal(0f, Alpha(score.typeWidget.block));

        // A swap shows both weapons.
        PlayerScene.Hold(KeyCode.C, 1);
        Assert.Equal("SHOTGUN", PlayerScene.WeaponView.primarySlot.weaponName.text);
        Assert.Equal("SMG", PlayerScene.WeaponView.secondarySlot.weaponName.text);
        Assert.True(PlayerScene.WeaponView.secondarySlot.gameObject.activeInHierarchy);

        // The timers view stays hidden until a value is first set, and setting one makes it
        // visible.
        Assert.False(UI.timersView.activeSelf);
        UI.SetTimerValue(125.7f);
        Assert.True(UI.timersView.activeSelf);
        // 125.7 s is shown as minutes and whole seconds, 2 min 5 s, and the fraction is dropped.
        Assert.Equal("02:05", UI.timerLabel.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TouchedPickupsShowTheirNamesInTheirColoursUnderTheBonusParent()
    {
        PlayerScript player = PlayerScene.Load();
        // The bonus is spawned on the ship itself, so two frames are enough for the ship to touch
        // it and the pickup widget to appear.
        BonusScript bonus = SpecialEffectsBank.Create("bonus", player.transform.position).GetComponent<BonusScript>();
        bonus.SetWeapon(WeaponEnum.Laser);
        PlayerScene.Frames(2);
        BonusWidget weapon = Object.FindObjectOfType<BonusWidget>();
        Assert.Same(UI.bonusWidgetParent, weapon.transform.parent);
        Assert.Equal("LASER", weapon.label.text);
        Assert.Equal(WeaponClass.Energy.GetColor(), weapon.holo.color);
        // The bonus is destroyed so that the next FindObjectOfType checks concern only the upgrade
        // pickup.
        Object.Destroy(bonus.gameObject);

        // A weapon upgrade: its class name in the class colour before its name, the holo in that colour too.
        UpgradePickableScript pickable = PlayerScene.Pickable(UpgradeType.WeaponEnergyBonus, new Vector3(3f, 2f));
        Run(1f);
        UpgradeWidget upgrade = Object.FindObjectOfType<UpgradeWidget>();
        Assert.Same(UI.bonusWidgetParent, upgrade.transform.parent);
        Assert.Equal("[01A1ED]ENERGY[-] " + pickable.upgrade.displayName.ToUpper(), upgrade.upgradeLabel.text);
        Assert.Equal(WeaponClass.Energy.GetColor(), upgrade.holoSprite.color);
        // A gradient scale of 1 and a label alpha of 1 show that the upgrade widget has finished
        // opening within the second.
        Assert.Equal(1f, upgrade.leftGradient.transform.localScale.x);
        Assert.Equal(1f, upgrade.upgradeLabel.alpha);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HealthCellsShowHalvesAndBlinkAtOneHp()
    {
        PlayerScript player = PlayerScene.Load();
        // The HUD is shown directly here instead of waiting for it to appear after the start.
        UI.ShowGameUI();
        player.Health.StartHP = 6f;
        player.Health.hp = 6f;
        // With 6 hp, a 3.5 hit leaves 2.5 hp: two full cells, one half cell and three empty cells.
        PlayerScene.EnemyShot(player.transform.position, 3.5f);
        Run(0.2f);
        Assert.Equal(new[] { "Health_Important", "Health_Important", "Health_Important_Half", "Health_Empty", "Health_Empty", "Health_Empty" }, Cells());

        Run(1f);
        // Waiting one second first lets the earlier hit settle, and this second hit takes the ship
        // from 2.5 hp to 1 hp, leaving a single full cell.
        PlayerScene.EnemyShot(player.transform.position, 1.5f);
        Run(0.2f);
        Assert.Equal("Health_Important", Cells()[0]);
        Assert.Equal("Health_Empty", Cells()[1]);
        HealthWidget widget = UI.hudView.GetComponentInChildren<HealthWidget>();
        // Samples the grid alpha once per frame for a full second, so a blink must dip below 0.5
        // and rise above 0.9 within that window.
        float[] alphas = Enumerable.Range(0, 60).Select(i => { PlayerScene.Frames(1); return widget.grid.alpha; }).ToArray();
        Assert.True(alphas.Min() < 0.5f && alphas.Max() > 0.9f);

        // Healed to 5: the fifth cell is a normal one, and the blinking stops.
        player.Health.Heal(4);
        Run(0.2f);
        Assert.Equal(new[] { "Health_Important", "Health_Important", "Health_Important", "Health_Important", "Health_Normal", "Health_Empty" }, Cells());
        // An alpha fixed at exactly 1 after the heal shows that the blink has stopped and did not
        // simply freeze partway through.
        Assert.Equal(1f, widget.grid.alpha);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StartIntroTypesTheSubtitleAndTurnsTheEffectOff()
    {
        PlayerScene.Load();
        CC_AnalogTV tv = Camera.main.GetComponent<CC_AnalogTV>();
        // The analog TV effect on the main camera is switched on as the starter view opens.
        UI.StartIntro();
        Assert.True(UI.starterView.gameObject.activeSelf);
        Assert.True(tv.enabled);
        Run(1.5f);
        // The timeline checked is: scanlines at 800 after 1.5 s, the subtitle fully typed by 3.4
        // s, the effect off with scanlines at 0 by 4.1 s while the starter is still shown, and the
        // starter hidden by 5.1 s.
        Assert.Equal(800f, tv.scanlinesCount);
        Run(1.9f);
        Assert.Equal("PIRATE FLEET SIGNATURES DETECTED", UI.starterView.labelSubtitle.text);
        Run(0.7f);
        Assert.False(tv.enabled);
        Assert.Equal(0f, tv.scanlinesCount);
        Assert.True(UI.starterView.gameObject.activeSelf);
        Run(1f);
        Assert.False(UI.starterView.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WarningBandsStopShakesAndDisplayCallsBackOnTime()
    {
        PlayerScene.Load();
        WarningWidget warning = UI.warningPanel;
        Assert.False(warning.gameObject.activeSelf);

        // After 1.1 s the bands reach the screen edges, with the top band's bottom anchor at 0 and
        // the bottom band's top anchor at 1.
        warning.ShowBlackBars(true);
        Run(1.1f);
        Assert.Equal(0f, warning.topBand.bottomAnchor.relative);
        Assert.Equal(1f, warning.bottomBand.topAnchor.relative);
        Vector3 camera = Camera.main.transform.position;
        CameraShaker.ShakeCamera(5f, 1f);
        PlayerScene.Frames(2);
        // While the bands are shown, a camera shake must leave the camera exactly where it was.
        Assert.Equal(camera, Camera.main.transform.position);

        // Display types the titles while the game is paused, and calls back 0.5 + 2 + 1 s later.
        Time.timeScale = 0f;
        int completed = 0;
        warning.Display("Warning", "Destroyer", "MK-2", 2f, () => completed++);
        Run(0.6f);
        Assert.Equal("WARNING", warning.h1.text);
        Assert.Equal("DESTROYER", warning.h2.text);
        Assert.Equal("MK-2", warning.h3.text);
        // The total is 0.6 + 2.8 = 3.4 s, before the 3.5 s callback, and the extra 0.2 s reaches
        // 3.6 s. A count of exactly one shows it fires once, and the panel stays active
        // afterwards.
        Run(2.8f);
        Assert.Equal(0, completed);
        Run(0.2f);
        Assert.Equal(1, completed);
        Assert.True(warning.gameObject.activeSelf);

        Time.timeScale = 1f;
        // After the bands are hidden the panel deactivates, and shakes move the camera again.
        warning.HideBlackBars();
        Run(1.1f);
        Assert.False(warning.gameObject.activeSelf);
        CameraShaker.ShakeCamera(5f, 1f);
        PlayerScene.Frames(2);
        Assert.NotEqual(camera, Camera.main.transform.position);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLoopsLastBossDownItsVictoryTypesTheWholeTextThenErasesItAndHidesEachLoop()
    {
        // No waves and zero waves per level means each loop goes straight to the single boss, and
        // having no upgrade prefab means no upgrade pickup is spawned between loops.
        LevelScene.Load(new Wave[0], LevelScene.Bosses("Boss"), generator =>
        {
            generator.wavesPerLevel = 0;
            generator.upgradePrefab = null;
        });
        VictoryWidget victory = UI.victoryWidget;
        for (int loop = 1; loop <= 2; loop++)
        {
            // Each loop waits until a boss enemy exists and then kills it outright, which brings
            // up the victory screen.
            Assert.True(LevelScene.Until(() => Object.FindObjectOfType<EnemyScript>() != null));
            Object.FindObjectOfType<EnemyScript>().Health.Kill(null);
            Assert.True(LevelScene.Until(() => victory.gameObject.activeSelf, 600));

            // The label's texts while the victory is up, in order, each once; the screen's darkest fade.
            var texts = new List<string>();
            float darkest = 0f;
            // A text is recorded only when it differs from the last one recorded, so the list
            // holds each distinct state once, in order. The fade alpha is tracked at its maximum
            // until the victory widget hides.
            Assert.True(LevelScene.Until(() =>
            {
                string text = victory.textLabel.gameObject.activeSelf ? victory.textLabel.text : null;
                if (text != null && text != texts.LastOrDefault())
                {
                    texts.Add(text);
                }
                darkest = Math.Max(darkest, victory.fadeScreenSprite.alpha);
                return !victory.gameObject.activeSelf;
            }, 1200));
            // Only the last three texts are compared: the full message, then the erase passing
            // through "Mission", then an empty label.
            Assert.Equal(new[] { "Mission complete!", "Mission", "" }, texts.Skip(texts.Count - 3));
            Assert.Equal(1f, darkest);
            Assert.Equal(0f, victory.fadeScreenSprite.alpha);
            // The generator's run counter moves on by one for each victory, giving 2 after the
            // first loop and 3 after the second.
            Assert.Equal(loop + 1, LevelScene.Generator.Run);
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PPausesWithTheBlurAndResumeBringsTheHudBack()
    {
        PlayerScript player = PlayerScene.Load();
        // An upgrade is added before pausing so that the pause panel's upgrade list has an offense
        // entry to show.
        UpgradesListScript.instance.upgrades.Add(new Upgrade(UpgradeType.DamageBonus, 0.1f));
        UI.ShowGameUI();
        Run(1f);
        CC_RadialBlur blur = Camera.main.GetComponent<CC_RadialBlur>();
        PausePanel pause = PlayerScene.Pause;

        // Paused and resumed at once, before its buttons have slid in: the panel still leaves.
        PlayerScene.Hold(KeyCode.P, 1);
        PlayerScene.Hold(KeyCode.P, 1);
        Run(1f);
        Assert.False(pause.root.activeSelf);
        Assert.Empty(Engine.Exceptions);

        PlayerScene.Hold(KeyCode.P, 1);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pause.gameObject.activeSelf);
        Assert.True(blur.enabled);
        Run(1.5f);
        // After 1.5 s of pause the blur has reached 0.08, the HUD has faded to 0, and the resume
        // button holds the UI selection, so Return will act on it.
        Assert.Equal(0.08f, blur.amount);
        Assert.True(pause.pauseLabel.gameObject.activeSelf);
        Assert.Equal(0f, Alpha(UI.hudView.healthBlock));
        Assert.Equal(Upgrade.GetDisplayName(UpgradeType.DamageBonus, 0.1f, 0f).ToUpper(), pause.upgrades.offenseLabel.text);
        Assert.Equal(1f, pause.upgrades.upgradesAlpha.GetComponent<UIWidget>().alpha);
        Assert.Same(pause.resumeButton.gameObject, UICamera.selectedObject);

        // Resume: the panel leaves, the ship and time run again, the HUD comes back after 0.25 s.
        MenuScene.Press(KeyCode.Return);
        Run(2f);
        Assert.False(player.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(blur.enabled);
        Assert.False(pause.root.activeSelf);
        Assert.Equal(1f, Alpha(UI.hudView.healthBlock));
        Assert.Equal(1f, Alpha(UI.hudView.firstWeaponBlock));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CinemaModeHidesTheHudPartsAndBringsThemBackAfterAPause()
    {
        PlayerScene.Load();
        GameObject score = UI.scoreView.gameObject;
        GameObject weapons = PlayerScene.WeaponView.gameObject;
        GameSettings.CinemaMode = true;
        // With cinema mode on, showing the game UI must leave the score and weapon views inactive.
        UI.ShowGameUI();
        Assert.False(score.activeSelf);
        Assert.False(weapons.activeSelf);

        PlayerScene.Hold(KeyCode.P, 1);
        Run(1.5f);
        MenuScene.Press(KeyCode.Return);
        Run(1.5f);
        // A pause followed by a resume must not bring the score back while cinema mode is still
        // on.
        Assert.False(score.activeSelf);

        GameSettings.CinemaMode = false;
        // Changing the flag alone does not update the views, so ApplyCinemaMode is called after
        // each change.
        GameSettings.ApplyCinemaMode();
        Assert.True(score.activeSelf);
        Assert.True(weapons.activeSelf);

        // On again, with the HUD shown once more, then off.
        GameSettings.CinemaMode = true;
        GameSettings.ApplyCinemaMode();
        // Showing the HUD while cinema mode is on, and then switching the mode off, must still
        // restore the score view.
        UI.ShowGameUI();
        GameSettings.CinemaMode = false;
        GameSettings.ApplyCinemaMode();
        Assert.True(score.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// A run (LevelScene) to the second level's boss, a Frigate met on screen; the ship picks a Laser bonus there and
    /// dies. Returns once the game over panel has shown.
    /// </summary>
    static GameOverPanel DieAtTheBoss()
    {
        // Starts the fight against a Frigate boss. The bonus is spawned on the ship and touched
        // within two frames, and after the Space press the ship must hold the Laser. It is then
        // killed, and 150 frames give the game over panel time to show.
        LevelScene.Fight(EnemyBuilder.Boss<BossScript>(ShipEnum.Frigate, new Vector3(10f, 0f), 50f, new[] { EnemyBuilder.Phase("p1") },
            EnemyBuilder.Point(-5f, 0f, 999f)));
        PlayerScript player = PlayerScene.Player;
        BonusScript bonus = SpecialEffectsBank.Create("bonus", player.transform.position).GetComponent<BonusScript>();
        bonus.SetWeapon(WeaponEnum.Laser);
        PlayerScene.Frames(2);
        PlayerScene.Hold(KeyCode.Space, 1);
        Assert.Equal(WeaponEnum.Laser, player.CurrentWeapon.weapon);
        player.Health.Kill(null);
        Run(2.5f);
        return LevelScene.GameOver;
    }

    [Fact]
    public void ABossBeatenInTheFirstLoopStaysBeatenOnTheGameOverPanelWhenTheShipDiesAtItInTheNext()
    {
        // The Frigate is killed at once, so the first loop's boss counts as beaten before the next
        // loop begins.
        LevelScene.Fight(EnemyBuilder.Boss<BossScript>(ShipEnum.Frigate, new Vector3(10f, 0f), 50f, new[] { EnemyBuilder.Phase("p1") },
            EnemyBuilder.Point(-5f, 0f, 999f))).Health.Kill(null);

        // The next loop: its scout shot down, the same Frigate on screen again.
        EnemyScript scout = null;
        // The assignment inside the lambda keeps the found scout once the generator reaches run 2,
        // so it can be killed after the wait.
        Assert.True(LevelScene.Until(() => LevelScene.Generator.Run == 2 && (scout = Object.FindObjectOfType<EnemyScript>()) != null));
        scout.Health.Kill(null);
        BossScript boss = null;
        // The ship dies only once the boss has been on screen, so the panel places the second
        // meeting with the Frigate on its progress slider.
        Assert.True(LevelScene.Until(() => (boss = Object.FindObjectOfType<BossScript>()) != null && boss.WasOnScreen));
        PlayerScene.Player.Health.Kill(null);
        Run(2.5f);
        // These slider values are higher than the 0.112 and 0.132 reached when dying at the boss
        // on the first loop.
        Assert.Equal(0.177f, LevelScene.GameOver.sliderProgress.value);
        Assert.Equal(0.218f, LevelScene.GameOver.sliderThumb.value);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePlayersDeathShowsTheGameOverPanelWithItsDataAndRestartLoadsGame()
    {
        GameOverPanel panel = DieAtTheBoss();
        Assert.True(panel.gameObject.activeInHierarchy);
        // With no loops completed, the data label reads "0 LOOPS", the empty sprite is shown and
        // the loop sprite is hidden.
        Assert.Equal("COMBO x" + PlayerScene.Score.Combo + "   0 LOOPS", panel.dataLabel.text);
        Assert.Equal(0.112f, panel.sliderProgress.value);
        Assert.Equal(0.132f, panel.sliderThumb.value);
        Assert.True(panel.emptySprite.gameObject.activeSelf);
        Assert.False(panel.loopSprite.gameObject.activeSelf);
        Assert.Equal("RESTART", panel.restartButton.GetComponentInChildren<UILabel>().text);
        Assert.Same(panel.restartButton.gameObject, UICamera.selectedObject);

        LevelGenerator generator = LevelScene.Generator;
        MenuScene.Press(KeyCode.Return);
        Run(1.5f);
        // Unity's overloaded == reports a destroyed object as null, so this proves the panel was
        // destroyed by the reload.
        Assert.True(panel == null);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        // Restart replaces the level generator with a new one that starts again at run 1, and a
        // drivable ship exists again.
        Assert.NotSame(generator, LevelScene.Generator);
        Assert.Equal(1, LevelScene.Generator.Run);
        Assert.NotNull(PlayerScene.Drive());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterARunTheReloadedSaveHoldsTheLevelTheBossMetAndTheWeaponPicked()
    {
        DieAtTheBoss();
        // The save is read back from storage instead of from memory, and the test waits up to 60
        // for it to become ready.
        GameSaveHandler.LoadSave();
        Assert.True(LevelScene.Until(() => GameSaveHandler.IsReady, 60));
        GameSave save = GameSaveHandler.Save;
        // The run reached level 2, and the save records the Frigate as met but not beaten. Only
        // the Laser, which was picked during the run, is unlocked, while the starting Shotgun is
        // not.
        Assert.Equal(2, save.game.bestLevel);
        Assert.Equal(1, save.game.bestRun);
        Assert.True(save.unlocks.IsBossEncountered(ShipEnum.Frigate, 1));
        Assert.False(save.unlocks.IsBossDefeated(ShipEnum.Frigate));
        Assert.True(save.unlocks.IsWeaponUnlocked(WeaponEnum.Laser));
        Assert.False(save.unlocks.IsWeaponUnlocked(WeaponEnum.Shotgun));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GameOverScoresAndBackTwiceShowEachPanelOnce()
    {
        LevelScene.Load(new Wave[0], new[] { LevelScene.Wave("Boss", WaveType.Boss, EnemyBuilder.PathEnemy("Boss", new Vector3(5f, 3f), 99f, 1f)) });
        PlayerScene.Player.Health.Kill(null);
        Run(2.5f);
        GameOverPanel panel = LevelScene.GameOver;
        var clicks = FMOD_StudioSystem.instance.OneShots;
        // Down moves the selection from the restart button to the scores button, which then stays
        // selected after each return from the scores panel.
        MenuScene.Press(KeyCode.DownArrow);
        for (int time = 0; time < 2; time++)
        {
            Assert.Same(panel.scoresButton.gameObject, UICamera.selectedObject);
            // The sound list is cleared before each press, so one click per opening and three
            // animation sounds per return are counted fresh on both passes.
            clicks.Clear();
            MenuScene.Press(KeyCode.Return);
            Run(1.5f);
            Assert.Single(clicks, c => c.Key == "event:/" + SoundsList.UIButtonClick);
            Assert.True(panel.scoresPanel.gameObject.activeSelf);
            Assert.Same(panel.scoresPanel.gameObject, UICamera.selectedObject);

            clicks.Clear();
            MenuScene.Press(KeyCode.Escape);
            Run(2f);
            Assert.False(panel.scoresPanel.gameObject.activeSelf);
            Assert.Equal(3, clicks.Count(c => c.Key == "event:/" + SoundsList.UIButtonAnimation));
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SeededRunTakesTheSeedFromTheKeysAndPadAndStartsTheGameWithIt()
    {
        using var menu = new MenuScene();
        SuperplayPanel panel = null;
        menu.Load("Menu", () =>
        {
            panel = menu.Panel<SuperplayPanel>("Superplay");
            panel.tableView.gameObject.AddComponent<TweenPosition>().enabled = false;
        });
        LevelScene.Register(new Wave[0], new[] { LevelScene.Wave("Boss", WaveType.Boss, EnemyBuilder.PathEnemy("Boss", new Vector3(5f, 3f), 99f, 1f)) });
        // Keys reach the panel only while it holds the UI selection, so it is selected before it
        // is shown.
        UICamera.selectedObject = panel.gameObject;
        panel.Show();
        Assert.Equal("+0", panel.seedLabel.text);

        // Left Alt sets a random seed within [-10000, 9999], and Left Control puts it back to zero
        // before the arrow keys build the seed -99.
        MenuScene.Press(KeyCode.LeftAlt);
        Assert.InRange(int.Parse(panel.seedLabel.text), -10000, 9999);
        MenuScene.Press(KeyCode.LeftControl);
        Assert.Equal("+0", panel.seedLabel.text);
        foreach (KeyCode key in new[] { KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow })
        {
            MenuScene.Press(key);
        }
        Assert.Equal("-99", panel.seedLabel.text);

        // The pad's bumpers and triggers are read every 0.1 s: right bumper, right trigger, left bumper.
        MenuScene.AttachPad("Pad");
        // Each pad button is held for one 0.1 s reading period and released for another, so every
        // press is read exactly once.
        Engine.Frame(0.1f);
        foreach (KeyCode key in new[] { MenuScene.PadA + 5, MenuScene.PadA + 7, MenuScene.PadA + 4 })
        {
            Engine.PressKey(key);
            Engine.Frame(0.1f);
            Engine.ReleaseKey(key);
            Engine.Frame(0.1f);
        }
        Assert.Equal("+1", panel.seedLabel.text);

        // Pressing pad A starts the game with the chosen seed +1: the parameters carry seed 1 and
        // run 1, score saving is off, and SMG is the first weapon.
        MenuScene.Press(MenuScene.PadA);
        Run(1f);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        LevelGeneratorParameters parameters = Object.FindObjectOfType<LevelGeneratorParameters>();
        Assert.Equal(1, parameters.seed);
        Assert.Equal(1, parameters.run);
        Assert.False(parameters.saveScore);
        Assert.Equal(WeaponEnum.SMG, parameters.weapon1);

        // The run's score keeps the seed its LevelGenerator started from.
        PlayerScene.Drive().Health.Kill(null);
        PlayerScene.Frames(2);
        Assert.Equal(1, LevelScene.Generator.LastScore.seed);
        Assert.Empty(Engine.Exceptions);
    }
}
