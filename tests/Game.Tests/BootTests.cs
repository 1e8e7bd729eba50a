/*
 * Runs the boot scene through MenuScene.Boot on a fresh temporary data folder, then checks the
 * save file it writes, the language it sets and how GameSaveHandler loads. xUnit makes a new
 * instance for each test, so the constructor resets the engine and hooks OnLoadComplete for every
 * test, and Dispose unhooks it and deletes the folder. Parallel runs are turned off because the
 * tests share static state such as Engine and GameSaveHandler.
 */
using System;
using System.IO;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The boot scene of examples/Host (MenuScene.Boot), run from SteredennInitializerScript by engine frames, on an empty data folder.
/// </summary>
public class BootTests : IDisposable
{
    readonly string dataPath = Directory.CreateTempSubdirectory("game-data").FullName;
    bool loaded;

    public BootTests()
    {
        Engine.Reset();
        GameSaveHandler.OnLoadComplete += OnLoadComplete;
    }

    public void Dispose()
    {
        // The event is static, so without this the handler of a finished test would still set its
        // flag during later tests.
        GameSaveHandler.OnLoadComplete -= OnLoadComplete;
        Directory.Delete(dataPath, true);
    }

    void OnLoadComplete()
    {
        loaded = true;
    }

    string SavePath
    {
        get { return Path.Combine(dataPath, "steredennou.sav"); }
    }

    [Fact]
    public void BootCreatesTheSaveAndSetsTheLanguage()
    {
        MenuScene.Boot(dataPath);

        Assert.True(File.Exists(SavePath));
        Assert.True(GameSaveHandler.IsReady);
        Assert.Equal("english", I18n.GetCurrentLang().Key);
        Assert.Equal("Play", I18n.GetString("Daily_Button_Play"));
    }

    [Fact]
    public void ALoadAskedBeforeSignInLeavesInputFreeAndTheBootStillLoads()
    {
        GameServices.Initialize();
        GameSaveHandler.LoadSave();
        Assert.False(InControlNGUI.BlockAllInputs);

        MenuScene.Boot(dataPath);
        Assert.True(File.Exists(SavePath));
        Assert.False(InControlNGUI.BlockAllInputs);
    }

    [Fact]
    public void SaveIsReadBackAfterANewLoadAndGarbageIsReplaced()
    {
        MenuScene.Boot(dataPath);
        GameSaveHandler.Settings.musicVolume = 0.25f;
        GameSaveHandler.SaveGame();

        // Cleared before each load, so the assert proves that this load raised OnLoadComplete, not
        // an earlier one.
        loaded = false;
        GameSaveHandler.LoadSave();
        Assert.True(loaded);
        Assert.Equal(0.25f, GameSaveHandler.Settings.musicVolume);

        // A file that cannot be read back is expected to be replaced: the setting returns to 1 and
        // the file no longer holds the garbage text.
        File.WriteAllText(SavePath, "garbage");
        loaded = false;
        GameSaveHandler.LoadSave();
        Assert.True(loaded);
        Assert.Equal(1f, GameSaveHandler.Settings.musicVolume);
        Assert.NotEqual("garbage", File.ReadAllText(SavePath));
    }
}
