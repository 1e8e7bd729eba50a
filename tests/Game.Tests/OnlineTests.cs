/*
 * Drives the online services (leaderboards, the daily run, Steam stats and achievements, the
 * analytics file and the local offline services) and checks what they store and what the menu
 * panels show from them. Scores are uploaded through GameServices, or straight to service objects,
 * as the player or as other players chosen by environment variables, then read back by paging
 * calls or by opening the score and daily panels with keys. Results arrive through callbacks, so
 * the tests run frames with Frames before asserting. The clock used for the daily run and the
 * offline switch are static or process-wide, and Dispose resets both.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Fenrirex.Steredenn;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Leaderboards, the daily run, achievements and the offline services on the Steam stand-in, after the boot scene
/// has started the services: the score and daily panels driven by keys, the stats and achievements by kills in the Game
/// scene and the game script's refresh; the analytics file.
/// </summary>
public class OnlineTests : MenuScene
{
    /// <summary>
    /// The colour the score panels give the local player's name; other players' lines stay white.
    /// </summary>
    static readonly Color Highlight = new Color(0.929f, 0.576f, 0.003f);

    public override void Dispose()
    {
        // The daily clock and the offline switch are process-wide, so they are reset before the
        // base cleanup so later tests see the real time and an online service.
        DailyrunService.UtcNow = () => DateTime.UtcNow;
        Environment.SetEnvironmentVariable("STEAM_OFFLINE", null);
        base.Dispose();
    }

    static void Frames(float seconds)
    {
        // Runs 0.1 s frames until the total reaches the given span; any positive span runs at
        // least one frame.
        for (float t = 0f; t < seconds; t += 0.1f)
        {
            Engine.Frame(0.1f);
        }
    }

    static LeaderboardEntry Entry(long points, WeaponEnum wpn1 = WeaponEnum.SMG, params UpgradeType[] upgrades)
    {
        // Only the points, the first weapon and the upgrades vary between tests; rank -1 marks an
        // entry not yet placed on a board.
        return new LeaderboardEntry(-1, "-1", "", points, 3, 2, wpn1, WeaponEnum.None, upgrades, 77);
    }

    /// <summary>Scores uploaded by other players ("Rival 0", ...), each from their own game.</summary>
    static void UploadOthers(Action<LeaderboardEntry> upload, params long[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            // Each upload is made under the user id 1000 + i and persona "Rival i" set in the
            // environment; both are cleared afterwards so later uploads come from the default
            // player.
            Environment.SetEnvironmentVariable("STEAM_USER_ID", (1000 + i).ToString());
            Environment.SetEnvironmentVariable("STEAM_PERSONA", "Rival " + i);
            upload(Entry(points[i]));
        }
        Environment.SetEnvironmentVariable("STEAM_USER_ID", null);
        Environment.SetEnvironmentVariable("STEAM_PERSONA", null);
    }

    ScorePanel ScorePanel()
    {
        // The score panel is built under the UI root and turned into a closed popover.
        return Popover(ScorePanel(UIRoot.transform));
    }

    /// <summary>A popover of the start panel, closed on Back.</summary>
    static T Popover<T>(T panel) where T : PopoverPanel
    {
        // Back hides the panel and deactivates it once the hide completes; the panel starts
        // inactive until Open.
        panel.OnBack += p => p.Hide(() => p.gameObject.SetActive(false));
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>Opens a popover as the start panel does.</summary>
    static void Open(PopoverPanel panel)
    {
        // Selecting the panel's object routes key navigation to it, and the 0.3 s of frames let
        // its show transition and first page load finish.
        UICamera.selectedObject = panel.gameObject;
        panel.gameObject.SetActive(true);
        panel.Show();
        Frames(0.3f);
    }

    static ScoreLineWidget[] Lines(Component root)
    {
        // Children named Line are left out; only the other score line widgets count as shown
        // lines.
        return root.GetComponentsInChildren<ScoreLineWidget>().Where(l => l.name != "Line").ToArray();
    }

    static string[] Ranks(Component root)
    {
        return Lines(root).Select(l => l.rank.text).ToArray();
    }

    [Fact]
    public void ScoreUploadedIsReadBackOnThePlayersPageAndPagedByKeys()
    {
        // Thirteen rivals score 2000 down to 800 in steps of 100; twelve of them (2000 to 900)
        // beat the player's 850, which therefore ranks 13th.
        UploadOthers(e => GameServices.LeaderboardService.AddGameScore(e, null, null), Enumerable.Range(0, 13).Select(i => 2000L - 100 * i).ToArray());
        bool uploaded = false;
        GameServices.LeaderboardService.AddGameScore(Entry(850, WeaponEnum.Laser, UpgradeType.DamageBonus, UpgradeType.MiniShield), () => uploaded = true, null);
        Frames(0.2f);
        Assert.True(uploaded);
        // A later score of 10 becomes the player's last score, but the board keeps the best, 850,
        // as the ranks below show.
        GameServices.LeaderboardService.AddGameScore(Entry(10), null, null);
        Frames(0.2f);

        ScorePanel panel = null;
        UILabel best = null, last = null;
        Load("Menu", () =>
        {
            best = PlayerScene.Child<UILabel>(UIRoot, "Best");
            best.gameObject.AddComponent<BestScoreWidget>();
            last = PlayerScene.Child<UILabel>(UIRoot, "Last");
            last.gameObject.AddComponent<LastScoreWidget>();
            panel = ScorePanel();
        });
        Frames(0.2f);
        Assert.Equal("000000850", best.text);
        Assert.Equal("10", last.text);

        Open(panel);
        // The panel opens on the player's page: ranks 11 to 14, with the player's line third and
        // highlighted and the rival at 800 ranked 14th.
        Assert.Equal(new[] { "#011", "#012", "#013", "#014" }, Ranks(panel));
        ScoreLineWidget mine = Lines(panel)[2];
        Assert.Equal("Player", mine.player.text);
        Assert.Equal(Highlight, mine.player.color);
        Assert.Equal(Color.white, Lines(panel)[1].player.color);
        Assert.Equal(-80f, mine.transform.localPosition.y);
        Assert.Equal(WeaponEnum.Laser, mine.Score.wpn1);
        Assert.Equal(new[] { UpgradeType.DamageBonus, UpgradeType.MiniShield }, mine.Score.upgrades);
        // Only the previous-page button shows, because rank 14 is the last entry on the board.
        Assert.True(panel.previousButton.IsVisible());
        Assert.False(panel.nextButton.IsVisible());

        // Down moves the line selector from the first line to the second.
        Press(KeyCode.DownArrow);
        Assert.True(Lines(panel)[1].selector.gameObject.activeSelf);
        Assert.False(Lines(panel)[0].selector.gameObject.activeSelf);
        Press(KeyCode.LeftArrow);
        Frames(0.2f);
        // Left goes to the first page, ten lines from #001; Right returns to the player's page.
        Assert.Equal("#001", Ranks(panel)[0]);
        Assert.Equal(10, Ranks(panel).Length);
        Press(KeyCode.RightArrow);
        Frames(0.2f);
        Assert.Equal("#011", Ranks(panel)[0]);

        // Tab jumps to the top of the board and the focus label then offers to return to the
        // player.
        Press(KeyCode.Tab);
        Frames(0.2f);
        Assert.Equal("#001", Ranks(panel)[0]);
        Assert.Equal("SHOW ME", panel.focusLabel.text);
        // LeftControl filters to friends, which leaves only the player's own line at #013.
        Press(KeyCode.LeftControl);
        Frames(0.2f);
        Assert.Equal(new[] { "#013" }, Ranks(panel));
        Assert.Equal("SHOW ALL", panel.friendsLabel.text);

        // A page asked as the services count it: from the 11th line, at most 10 lines.
        LeaderboardEntry[] page = null;
        // The first argument is a zero-based start, so 10 asks from the 11th entry; only four
        // remain, ranks 11 to 14.
        GameServices.LeaderboardService.Get(10, 10, false, (l, previous, next) => page = l);
        Frames(0.2f);
        Assert.Equal(new[] { 11, 12, 13, 14 }, page.Select(e => e.rank));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ScoresSentBeforeTheirBoardIsFoundFailAndKeepNoRank()
    {
        // The boards are asked for a score right after Initialize, before they have been found, so
        // both uploads fail and no rank is recorded.
        var board = new LeaderboardSteam();
        board.Initialize();
        var daily = new DailyrunServiceSteam();
        daily.Initialize();
        var calls = new System.Collections.Generic.List<string>();
        board.AddGameScore(Entry(500), () => calls.Add("uploaded"), () => calls.Add("failed"));
        daily.AddDailyScore(Entry(500), () => calls.Add("daily uploaded"), () => calls.Add("daily failed"));
        Frames(0.2f);
        Assert.Equal(new[] { "failed", "daily failed" }, calls);
        Assert.Equal(-1, board.LastRank);
    }

    DailyRunPanel DailyPanel()
    {
        return Popover(DailyPanel(UIRoot.transform));
    }

    [Fact]
    public void DailyPanelOnASpecialDateThenItsRankAndCountdown()
    {
        DailyRunPanel panel = null;
        Load("Menu", () =>
        {
            PlayerScene.BuildBanks();
            panel = DailyPanel();
        });
        Engine.RegisterScene("Game", () => { });
        // The clock is set to 10:00 UTC; the next daily starts at 02:00 UTC, 16 hours later, which
        // is what the panel shows after the run.
        DailyrunService.UtcNow = () => new DateTime(2027, 1, 1, 10, 0, 0, DateTimeKind.Utc);

        Open(panel);
        // This daily's board carries modifiers, which the panel lists with highlighted colour tags
        // and which the board name spells out.
        Assert.Equal("TODAY: [ED9301]SHOTGUN[-], [ED9301]1 UPGRADES[-], DOUBLE CARGO SHIPS, [ED9301]LOOP 1[-]", panel.resultLabel.text);
        Assert.Equal("PLAY", panel.startLabel.text);
        Assert.Equal("Daily Run - " + new DateTime(2027, 1, 1).ToString("dd/MM/yyyy") + " - Shotgun with Double cargos with 1 upgrades in loop 1",
            DailyrunService.GetLeaderboardName(GameServices.DailyrunService.CurrentDaily));

        // Back, and Steam goes down: the next visit waits for its own answer.
        Press(KeyCode.Escape);
        Frames(1f);
        // With Steam offline, reopening the panel waits for its own answer and shows LOADING...,
        // and Return starts nothing: the Menu scene stays active.
        Environment.SetEnvironmentVariable("STEAM_OFFLINE", "1");
        Open(panel);
        Assert.Equal("LOADING...", panel.resultLabel.text);
        Press(KeyCode.Return);
        Frames(2.5f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Press(KeyCode.Escape);
        Frames(1f);
        Environment.SetEnvironmentVariable("STEAM_OFFLINE", null);

        Open(panel);
        Press(KeyCode.Return);
        Frames(2.5f);
        // Back online, Return starts the daily run, whose parameters (seed from the daily's date,
        // weapon, cargo mode and upgrades) come from the current daily.
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        var run = UnityEngine.Object.FindObjectOfType<LevelGeneratorParameters>();
        Assert.True(run.isDaily);
        Assert.Equal(20270101, run.seed);
        Assert.Equal(2, run.run);
        Assert.Equal(WeaponEnum.Shotgun, run.weapon1);
        Assert.Equal(WeaponEnum.None, run.weapon2);
        Assert.True(run.doubleCargosOnly);
        Assert.Equal(new[] { UpgradeType.WeaponBulletBonus }, run.upgrades);

        // The run's score is uploaded; other players play the day too. Back in the menu, 16 h before the next daily.
        GameServices.DailyrunService.AddDailyScore(Entry(1500), null, null);
        // Rivals scoring 2000 and 1000 put the player's 1500 second, which the result label shows
        // with the score in the current culture's number format.
        UploadOthers(e => GameServices.DailyrunService.AddDailyScore(e, null, null), 2000, 1000);
        Load("Menu", () => panel = DailyPanel());
        Open(panel);
        Assert.Equal("RANK 2 - SCORE " + string.Format("{0:n0}", 1500).ToUpper(), panel.resultLabel.text);
        // Having played today, the panel shows the countdown instead of PLAY, and Return below
        // leaves the Menu scene active.
        Assert.Equal("NEXT RUN IN 16:00:00", panel.startLabel.text);
        Assert.Equal(new[] { "Rival 0", "Player", "Rival 1" }, Lines(panel.linesContainer.transform).Select(l => l.player.text));
        Assert.Equal(Highlight, Lines(panel.linesContainer.transform)[1].player.color);
        LeaderboardEntry[] page = null;
        // Start 1, count 1 asks for the second entry alone, which is the player.
        GameServices.DailyrunService.Get(1, 1, false, (l, previous, next) => page = l);
        Frames(0.2f);
        Assert.Equal("Player", page.Single().name);
        Press(KeyCode.Return);
        Frames(2.5f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>A standing EnemyScript ship of the type (1 hp), its EnemyType on it as its prefab holds it.</summary>
    static T Standing<T>(ShipEnum ship, Vector3 position) where T : EnemyScript
    {
        // A path enemy with one point and zero speed stays where it is spawned; the EnemyType is
        // added before spawning so the stats see the ship type.
        T enemy = EnemyBuilder.PathEnemy<T>(ship.ToString(), position, 1f, 0f, null, EnemyBuilder.Point(0f, 0f, 999f));
        enemy.gameObject.AddComponent<EnemyType>().shipType = ship;
        // The spawned copy is returned, not the built object.
        return PlayerScene.Spawn(enemy.gameObject, position).GetComponent<T>();
    }

    /// <summary>A fighter without a behavior, as its prefab holds it: a SimpleEnemyScript on a standing MoveScript, 1 hp.</summary>
    static void SimpleFighter(Vector3 position)
    {
        GameObject prefab = PlayerScene.Prefab("Fighter", "Enemy");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<SimpleAnimator>();
        prefab.AddComponent<BoxCollider2D>();
        HealthScript health = prefab.AddComponent<HealthScript>();
        health.hp = 1f;
        // No damage effects and zero speed: the fighter dies to one hit where it stands.
        health.effects = new HealthDamageEffects[0];
        prefab.AddComponent<MoveScript>().speed = 0f;
        prefab.AddComponent<SimpleEnemyScript>();
        prefab.AddComponent<EnemyType>().shipType = ShipEnum.Fighter;
        PlayerScene.Spawn(prefab, position);
    }

    static int Stat(string name)
    {
        int value;
        // Reads an integer Steam stat by name; the returned success flag is ignored.
        SteamUserStats.GetStat(name, out value);
        return value;
    }

    static bool Achieved(string name)
    {
        bool achieved;
        SteamUserStats.GetAchievement(name, out achieved);
        return achieved;
    }

    [Fact]
    public void EnemiesShotDownRaiseTheStatsAndReachTheirAchievements()
    {
        // This player has shot down 49 enemies and holds the arenas' achievement (its list comes from ChallengeBanks).
        SteamUserStats.SetStat("AS_ENEMIES_KILLED", 49);
        // The kill count starts at 49, so one more kill reaches the 50-kill achievement.
        SteamUserStats.SetAchievement("A_ARENAS");
        PlayerScript player = PlayerScene.Load(rest: () => new GameObject("Game").AddComponent<SteredennGameScript>());
        // The game script gets 70 frames to start before any enemy appears.
        PlayerScene.Frames(70);

        SimpleFighter(player.transform.position + new Vector3(3f, 0f));
        CargoScript cargo = Standing<CargoScript>(ShipEnum.Cargo, player.transform.position + new Vector3(6f, 0f));
        cargo.dropSources = new CargoDrop[0];
        // Holding X for 40 frames shoots down the fighter and the cargo; the assert requires that
        // no GenericEnemyScript is left.
        PlayerScene.Hold(KeyCode.X, 40);
        Assert.Null(Object.FindObjectOfType<GenericEnemyScript>());
        // bestRun is set to 2 before the game script refreshes achievements: it unlocks A_RUN_1
        // but not A_RUN_2.
        GameSaveHandler.Save.game.bestRun = 2;
        PlayerScene.Frames(70);

        // 49 + 2 kills would give 51, so 50 means only one of the two kills added to the total,
        // while the fighter and cargo stats each rose by one.
        Assert.Equal(50, Stat("AS_ENEMIES_KILLED"));
        Assert.Equal(1, Stat("AS_FIGHTERS_KILLED"));
        Assert.Equal(1, Stat("AS_CARGO"));
        Assert.True(Achieved("A_KILL_50_ENEMIES"));
        Assert.False(Achieved("A_KILL_250_ENEMIES"));
        Assert.True(Achieved("A_RUN_1"));
        Assert.False(Achieved("A_RUN_2"));

        // A spy burned down by a flamethrower's shot counts once, as an enemy and as a burned spy.
        SpyScript spy = Standing<SpyScript>(ShipEnum.Spy, player.transform.position + new Vector3(3f, 3f));
        PlayerScene.Frames(1);
        // A flamethrower shot is spawned on the spy itself to burn it.
        PlayerScene.Spawn(PlayerScene.FlameShot().gameObject, spy.transform.position);
        PlayerScene.Frames(70);
        // Unity's overloaded equality makes a destroyed component compare equal to null.
        Assert.True(spy == null);
        // The burned spy adds one kill (50 to 51) and one burned spy, which unlocks A_BURN_SPY.
        Assert.Equal(51, Stat("AS_ENEMIES_KILLED"));
        Assert.Equal(1, Stat("AS_SPIES_BURNED"));
        Assert.True(Achieved("A_BURN_SPY"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnalyticsFileWritesItsHeaderAndALinePerEvent()
    {
        // The file goes to the working directory, as the game's.
        string workingDirectory = Directory.GetCurrentDirectory();
        // The CSV file is written to the working directory, so it is pointed at DataPath for the
        // run and restored in finally even if a call throws.
        Directory.SetCurrentDirectory(DataPath);
        try
        {
            var analytics = new AnalyticsFile();
            analytics.Initialize();
            analytics.GameLaunched(GameServices.SessionId, GameServices.GameId);
            analytics.EnemyKilled(GameServices.SessionId, GameServices.GameId, 0, ShipEnum.Fighter, 0, WeaponEnum.SMG);
            analytics.GameProgress(GameServices.SessionId, 50f);
            analytics.Shutdown();
        }
        finally
        {
            Directory.SetCurrentDirectory(workingDirectory);
        }

        // Every line ends with a separator, and GameProgress carries no game id and a mode of -1;
        // exactly one CSV file must exist in DataPath.
        Assert.Equal(new[]
        {
            "Session Id;Event;Game Id;Game Mode;Param 0;Param 1;Param 2;Param 3;Param 4;Param 5;",
            GameServices.SessionId + ";GameLaunched;" + GameServices.GameId + ";0;;;;;;;",
            GameServices.SessionId + ";EnemyKilled;" + GameServices.GameId + ";0;Fighter;0;SMG;;;;",
            GameServices.SessionId + ";GameProgress;;-1;50;;;;;;",
        }, File.ReadAllLines(Directory.GetFiles(DataPath, "*.csv").Single()));
    }

    [Fact]
    public void OfflineServicesKeepTheirScores()
    {
        // The local board is filled through one instance and read through a new one, so the scores
        // must come from what it stored, not from that instance's memory.
        var board = new LeaderboardServiceLocal();
        board.Initialize();
        board.AddGameScore(Entry(500), null, null);
        board.AddGameScore(Entry(700), null, null);
        var daily = new DailyrunServiceLocal();
        daily.AddDailyScore(Entry(300), null, null);

        board = new LeaderboardServiceLocal();
        LeaderboardEntry[] lines = null;
        board.Get(0, 10, false, (l, previous, next) => lines = l);
        LeaderboardEntry dailyScore = null;
        // The daily score is read back through the same local daily instance that stored it.
        daily.GetDailyScore(e => dailyScore = e);
        // The 0.7 s of frames let the callbacks run before the results are checked.
        Frames(0.7f);

        // Stored scores come back best first; the board's last score is 700 with rank 1.
        Assert.Equal(new long[] { 700, 500 }, lines.Select(e => e.points));
        Assert.Equal(700, board.LastScore.points);
        Assert.Equal(1, board.LastRank);
        Assert.Equal(300, dailyScore.points);
        Assert.Equal(1, dailyScore.rank);
    }

    [Fact]
    public void BestScoreWithoutEntryPageOfRankTenAndReusedLine()
    {
        UILabel best = null;
        Load("Menu", () =>
        {
            best = PlayerScene.Child<UILabel>(UIRoot, "Best");
            best.text = "?";
            best.gameObject.AddComponent<BestScoreWidget>();
        });
        // With no entry for the player, the best score widget writes zero padded to nine digits
        // over its placeholder.
        Frames(0.2f);
        Assert.Equal("000000000", best.text);

        // Twelve rivals score 2000 down to 900, and nine of them (2000 to 1200) beat 1150, so the
        // player ranks 10th and its line is the last on the first page.
        UploadOthers(e => GameServices.LeaderboardService.AddGameScore(e, null, null), Enumerable.Range(0, 12).Select(i => 2000L - 100 * i).ToArray());
        GameServices.LeaderboardService.AddGameScore(Entry(1150), null, null);
        ScorePanel panel = null;
        Load("Menu", () => panel = ScorePanel());
        Open(panel);
        Assert.Equal("#010", Ranks(panel)[9]);
        Assert.Equal(Highlight, Lines(panel)[9].player.color);

        ScoreLineWidget line = Lines(panel)[9];
        // Setting the line's score again with the second argument true flips its avatar
        // vertically, scale y -1.
        line.SetScore(line.Score, true);
        Assert.Equal(-1f, line.avatar.transform.localScale.y);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DailyChangesAtTwoUtc()
    {
        var daily = new DailyrunServiceLocal();
        // One minute before 02:00 UTC the current daily is still the one that began at 02:00 UTC
        // the day before.
        DailyrunService.UtcNow = () => new DateTime(2026, 3, 15, 1, 59, 0, DateTimeKind.Utc);
        Assert.Equal(new DateTime(2026, 3, 14, 2, 0, 0, DateTimeKind.Utc), daily.CurrentDaily);
        Assert.Equal(new DateTime(2026, 3, 15, 2, 0, 0, DateTimeKind.Utc), daily.NextDailyRun);
        // A plain day's board has no modifiers; its name and seed are the same in every culture (a dot as date
        // separator, a Buddhist calendar).
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            foreach (string name in new[] { "de-DE", "th-TH" })
            {
                // Under both cultures the board name keeps its fixed day/month/year form with
                // slashes, and the seed is the date's year, month and day digits.
                CultureInfo.CurrentCulture = new CultureInfo(name);
                Assert.Equal("Daily Run - 14/03/2026", DailyrunService.GetLeaderboardName(daily.CurrentDaily));
                Assert.Equal(20260314, DailyrunService.GetSeedFromDate(daily.CurrentDaily));
            }
        }
        finally
        {
            // The original culture is restored in finally, so a failed assert does not leave it
            // changed for later tests.
            CultureInfo.CurrentCulture = culture;
        }
        // At exactly 02:00 UTC the daily switches to the new day, and the next one moves 24 hours
        // later.
        DailyrunService.UtcNow = () => new DateTime(2026, 3, 15, 2, 0, 0, DateTimeKind.Utc);
        Assert.Equal(new DateTime(2026, 3, 15, 2, 0, 0, DateTimeKind.Utc), daily.CurrentDaily);
        Assert.Equal(new DateTime(2026, 3, 16, 2, 0, 0, DateTimeKind.Utc), daily.NextDailyRun);
    }
}
