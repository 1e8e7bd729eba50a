using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenrirex.Steredenn;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Leaderboards, the daily run, achievements and the offline services, on the Steam stand-in, after the boot
/// scene of examples/Host has started the services.
/// </summary>
public class OnlineTests : IDisposable
{
    readonly string dataPath = Directory.CreateTempSubdirectory("steredenn").FullName;

    public OnlineTests()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
    }

    public void Dispose()
    {
        DailyrunService.UtcNow = () => DateTime.UtcNow;
        Environment.SetEnvironmentVariable("STEAM_USER_ID", null);
        Environment.SetEnvironmentVariable("STEAM_PERSONA", null);
        Directory.Delete(dataPath, true);
    }

    static void Frames(float seconds)
    {
        for (float t = 0f; t < seconds; t += 0.1f)
        {
            Engine.Frame(0.1f);
        }
    }

    /// <summary>The day's clock is set before boot, since the daily service finds the day's board then.</summary>
    static void Boot(DateTime utcNow)
    {
        DailyrunService.UtcNow = () => utcNow;
        Engine.RegisterScene("Boot", Program.BuildBootScene);
        SceneManager.LoadScene("Boot");
        Frames(0.3f);
        Assert.NotNull(GameSaveHandler.Save);
    }

    /// <summary>The weapon bank as a scene holds it: inactive weapon prefabs, all droppable.</summary>
    static void AddWeaponBank(params WeaponEnum[] weapons)
    {
        var go = new GameObject("WeaponBank");
        go.SetActive(false);
        var bank = go.AddComponent<WeaponBank>();
        bank.dataName = "Weapons";
        bank.sources = weapons.Select(w =>
        {
            var weapon = Engine.Prefab(new GameObject(w.ToString())).AddComponent<LauncherWeaponScript>();
            weapon.weapon = w;
            weapon.displayName = w.ToString();
            return (WeaponScript)weapon;
        }).ToList();
        go.SetActive(true);
    }

    static LeaderboardEntry Entry(long points, WeaponEnum wpn1 = WeaponEnum.SMG, params UpgradeType[] upgrades)
    {
        return new LeaderboardEntry(-1, "-1", "", points, 3, 2, wpn1, WeaponEnum.None, upgrades, 77);
    }

    /// <summary>Other players' scores, uploaded as they would from their own game.</summary>
    static void UploadOthers(params long[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            Environment.SetEnvironmentVariable("STEAM_USER_ID", (1000 + i).ToString());
            Environment.SetEnvironmentVariable("STEAM_PERSONA", "Rival " + i);
            GameServices.LeaderboardService.AddGameScore(Entry(points[i]), null, null);
        }
        Environment.SetEnvironmentVariable("STEAM_USER_ID", null);
        Environment.SetEnvironmentVariable("STEAM_PERSONA", null);
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    /// <summary>The score table of the score panel's prefab: a ScoreWidget over a ScoreTableWidget and its line model.</summary>
    static ScoreWidget ScoreTable(GameObject parent)
    {
        var table = Child<ScoreTableWidget>(parent, "Table");
        table.spaceBetweenLines = 40;
        table.lineModel = new GameObject("Line");
        table.lineModel.transform.parent = table.transform;
        var line = table.lineModel.AddComponent<ScoreLineWidget>();
        line.rank = Child<UILabel>(line.gameObject, "Rank");
        line.player = Child<UILabel>(line.gameObject, "Player");
        line.points = Child<UILabel>(line.gameObject, "Points");
        line.avatar = Child<UI2DSprite>(line.gameObject, "Avatar");
        line.selector = Child<UISprite>(line.gameObject, "Selector");
        var widget = table.gameObject.AddComponent<ScoreWidget>();
        widget.lines = table;
        return widget;
    }

    static ScoreLineWidget[] Lines(ScoreWidget widget)
    {
        return widget.GetComponentsInChildren<ScoreLineWidget>();
    }

    static readonly Color Highlight = new Color(0.929f, 0.576f, 0.003f);

    [Fact]
    public void ScoreUploadedWithItsDetailsIsReadBackOnThePlayersPage()
    {
        Boot(DateTime.UtcNow);
        UploadOthers(Enumerable.Range(0, 13).Select(i => 2000L - 100 * i).ToArray());
        bool uploaded = false;
        GameServices.LeaderboardService.AddGameScore(Entry(850, WeaponEnum.Laser, UpgradeType.DamageBonus, UpgradeType.MiniShield), () => uploaded = true, null);
        Frames(0.2f);
        Assert.True(uploaded);
        GameServices.LeaderboardService.AddGameScore(Entry(10), null, null);
        Frames(0.2f);

        var menu = new GameObject("Menu");
        var best = Child<UILabel>(menu, "Best");
        best.gameObject.AddComponent<BestScoreWidget>();
        var last = Child<UILabel>(menu, "Last");
        last.gameObject.AddComponent<LastScoreWidget>();
        Frames(0.2f);
        var panel = new GameObject("Scores");
        panel.SetActive(false);
        var scores = ScoreTable(panel);
        panel.SetActive(true);
        Frames(0.3f);

        Assert.Equal(new[] { "#011", "#012", "#013", "#014" }, Lines(scores).Select(l => l.rank.text));
        Assert.Equal(new[] { "Rival 10", "Rival 11", "Player", "Rival 12" }, Lines(scores).Select(l => l.player.text));
        Assert.Equal(Highlight, Lines(scores)[2].player.color);
        Assert.Equal(Color.white, Lines(scores)[1].player.color);
        Assert.Equal(-80f, Lines(scores)[2].transform.localPosition.y);
        Assert.True(scores.HasPrevious);
        Assert.False(scores.HasNext);
        var mine = Lines(scores)[2].Score;
        Assert.Equal(WeaponEnum.Laser, mine.wpn1);
        Assert.Equal(new[] { UpgradeType.DamageBonus, UpgradeType.MiniShield }, mine.upgrades);
        Assert.Equal("000000850", best.text);
        Assert.Equal("10", last.text);
    }

    [Fact]
    public void BestScoreWithoutEntryPageOfRankTenAndReusedLine()
    {
        Boot(DateTime.UtcNow);
        var best = new GameObject("Best").AddComponent<UILabel>();
        best.text = "?";
        best.gameObject.AddComponent<BestScoreWidget>();
        Frames(0.2f);
        Assert.Equal("000000000", best.text);

        UploadOthers(Enumerable.Range(0, 12).Select(i => 2000L - 100 * i).ToArray());
        GameServices.LeaderboardService.AddGameScore(Entry(1150), null, null);
        Frames(0.2f);
        var panel = new GameObject("Scores");
        panel.SetActive(false);
        var scores = ScoreTable(panel);
        panel.SetActive(true);
        Frames(0.3f);
        Assert.Equal("#010", Lines(scores)[9].rank.text);
        Assert.Equal(Highlight, Lines(scores)[9].player.color);

        var line = Lines(scores)[9];
        line.SetScore(line.Score, true);
        Assert.Equal(-1f, line.avatar.transform.localScale.y);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AchievementReachedIsSetAndItsStatsStored()
    {
        AddWeaponBank(WeaponEnum.SMG, WeaponEnum.Laser);
        // The arenas' list comes from ChallengeBanks; this player already holds the arenas' achievement.
        SteamUserStats.SetAchievement("A_ARENAS");
        Boot(DateTime.UtcNow);
        Time.timeScale = 0f;
        Frames(1.2f);

        for (int i = 0; i < 50; i++)
        {
            GameServices.AnalyticsService.EnemyKilled(GameServices.SessionId, GameServices.GameId, 0, ShipEnum.Bomber, 0, WeaponEnum.SMG);
        }
        GameSaveHandler.Save.game.bestRun = 2;
        Frames(1.2f);

        bool achieved;
        SteamUserStats.GetAchievement("A_KILL_50_ENEMIES", out achieved);
        Assert.True(achieved);
        SteamUserStats.GetAchievement("A_RUN_1", out achieved);
        Assert.True(achieved);
        SteamUserStats.GetAchievement("A_RUN_2", out achieved);
        Assert.False(achieved);
        SteamUserStats.GetAchievement("A_KILL_250_ENEMIES", out achieved);
        Assert.False(achieved);
        int kills;
        SteamUserStats.GetStat("AS_ENEMIES_KILLED", out kills);
        Assert.Equal(50, kills);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OfflineServicesKeepTheirScores()
    {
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
        daily.GetDailyScore(e => dailyScore = e);
        Frames(0.7f);

        Assert.Equal(new long[] { 700, 500 }, lines.Select(e => e.points));
        Assert.Equal(700, board.LastScore.points);
        Assert.Equal(300, dailyScore.points);
        Assert.Equal(1, dailyScore.rank);
    }

    [Fact]
    public void DailyChangesAtTwoUtc()
    {
        var daily = new DailyrunServiceLocal();
        DailyrunService.UtcNow = () => new DateTime(2026, 3, 15, 1, 59, 0, DateTimeKind.Utc);
        Assert.Equal(new DateTime(2026, 3, 14, 2, 0, 0, DateTimeKind.Utc), daily.CurrentDaily);
        Assert.Equal(new DateTime(2026, 3, 15, 2, 0, 0, DateTimeKind.Utc), daily.NextDailyRun);
        DailyrunService.UtcNow = () => new DateTime(2026, 3, 15, 2, 0, 0, DateTimeKind.Utc);
        Assert.Equal(new DateTime(2026, 3, 15, 2, 0, 0, DateTimeKind.Utc), daily.CurrentDaily);
        Assert.Equal(new DateTime(2026, 3, 16, 2, 0, 0, DateTimeKind.Utc), daily.NextDailyRun);
    }
}
