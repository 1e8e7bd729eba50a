using System;
using System.IO;
using Fenrirex.Steredenn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The boot warning, the save notice and the 16:9 bands, run from their MonoBehaviours by engine frames.
/// </summary>
public class MenuPanelsTests : IDisposable
{
    readonly string dataPath = Directory.CreateTempSubdirectory("steredenn").FullName;

    public MenuPanelsTests()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
    }

    public void Dispose()
    {
        Directory.Delete(dataPath, true);
    }

    static void Run(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 60f)
        {
            Engine.Frame(1f / 60f);
        }
    }

    /// <summary>The boot scene of examples/Host, with what the test adds to it, run until the save is loaded.</summary>
    static void Boot(Action addToScene)
    {
        bool loaded = false;
        Action onLoaded = () => loaded = true;
        GameSaveHandler.OnLoadComplete += onLoaded;
        Engine.RegisterScene("Boot", () =>
        {
            addToScene();
            Program.BuildBootScene();
        });
        SceneManager.LoadScene("Boot");
        for (int frame = 0; frame < 60 && !loaded; frame++)
        {
            Engine.Frame(1f / 60f);
        }
        GameSaveHandler.OnLoadComplete -= onLoaded;
        Assert.True(loaded);
    }

    static T Child<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    /// <summary>The save notice as the scenes hold it: a hidden root panel with its label and two tweens.</summary>
    static SaveLoadWidget AddSaveLoadWidget()
    {
        var go = new GameObject("SaveLoadWidget");
        go.SetActive(false);
        var widget = go.AddComponent<SaveLoadWidget>();
        widget.label = Child<UILabel>("Label", go.transform);
        widget.rootPanel = widget.label.gameObject;
        widget.scaleTween = widget.rootPanel.AddComponent<TweenScale>();
        widget.alphaTween = widget.rootPanel.AddComponent<TweenAlpha>();
        widget.scaleTween.enabled = widget.alphaTween.enabled = false;
        widget.scaleTween.duration = widget.alphaTween.duration = 0.3f;
        go.SetActive(true);
        return widget;
    }

    [Fact]
    public void WarningFadesInShowsTheLoadingNoticeThenLoadsMenu()
    {
        SaveLoadWidget notice = null;
        Boot(() => { });
        Engine.RegisterScene("Menu", () => { });
        Engine.RegisterScene("Warning", () =>
        {
            var panel = new GameObject("WarningPanel").AddComponent<WarningPanel>();
            panel.alpha = panel.gameObject.AddComponent<UIWidget>().gameObject.AddComponent<TweenAlpha>();
            panel.alpha.enabled = false;
            notice = AddSaveLoadWidget();
        });
        SceneManager.LoadScene("Warning");

        Run(1.5f);
        Assert.True(notice.rootPanel.activeSelf);
        Assert.Equal("LOADING", notice.label.text);

        Run(5f);
        Assert.Equal("Warning", SceneManager.GetActiveScene().name);
        Run(1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SaveNoticeShowsWhileTheGameSavesAndHidesAfter()
    {
        SaveLoadWidget notice = null;
        Boot(() => notice = AddSaveLoadWidget());
        Run(3f);
        Assert.False(notice.rootPanel.activeSelf);

        GameSaveHandler.SaveGame();
        Assert.True(notice.rootPanel.activeSelf);
        Assert.Equal("SAVING", notice.label.text);
        Run(1f);
        Assert.Equal(1f, notice.label.alpha);
        Run(2f);
        Assert.False(notice.rootPanel.activeSelf);
    }

    /// <summary>On a 21:9 screen the 16:9 area is 1920 wide: 320 of band on each side, reaching inwards.</summary>
    [Fact]
    public void BandsAndAspectRatioKeepSixteenByNineOnAWideScreen()
    {
        Engine.SetScreen(2560, 1080, 60);
        var screen = new GameObject("Root").transform;
        var bands = new GameObject("Bands");
        bands.SetActive(false);
        var boxing = bands.AddComponent<BoxingBands>();
        boxing.topBand = Child<UISprite>("Top", bands.transform);
        boxing.bottomBand = Child<UISprite>("Bottom", bands.transform);
        boxing.leftBand = Child<UISprite>("Left", bands.transform);
        boxing.rightBand = Child<UISprite>("Right", bands.transform);
        boxing.leftBand.SetAnchor(screen.gameObject, 0, 0, 0, 0);
        boxing.leftBand.rightAnchor.relative = 0f;
        boxing.rightBand.SetAnchor(screen.gameObject, 0, 0, 0, 0);
        boxing.rightBand.leftAnchor.relative = 1f;
        bands.SetActive(true);

        var view = new GameObject("View");
        view.SetActive(false);
        view.AddComponent<UIWidget>().SetAnchor(screen.gameObject, 0, 0, 0, 0);
        view.AddComponent<WidgetAspectRatio>();
        view.SetActive(true);
        Engine.Frame(1f / 60f);

        Assert.Equal(320, boxing.leftBand.rightAnchor.absolute);
        Assert.Equal(-320, boxing.rightBand.leftAnchor.absolute);
        var widget = view.GetComponent<UIWidget>();
        Assert.Equal(320, widget.leftAnchor.absolute);
        Assert.Equal(-320, widget.rightAnchor.absolute);
    }
}
