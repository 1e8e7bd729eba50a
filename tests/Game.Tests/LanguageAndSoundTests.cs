/*
 * Checks language, sound effects and music as the game's scripts run them on the boot scene's
 * banks, which BanksScene.Load sets up together with an extra language text. Every test starts on
 * a reset engine. Dispose restores the UI culture and the two Steam environment variables, since
 * both are process-wide. Frames advances the engine at 1/60 s per frame. Kept and State read back
 * what the game set on an FMOD event instance, so emitter position, event parameters and playback
 * state can be checked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;
using Xunit;
using PLAYBACK_STATE = FMOD.Studio.PLAYBACK_STATE;

/// <summary>
/// Language (I18n and its labels), sound effects (SoundsBank and its emitters) and music (MusicPlayer), each run
/// from the scripts the engine calls, on the banks of the boot scene.
/// </summary>
public class LanguageAndSoundTests : IDisposable
{
    /// <summary>
    /// Language text in the form BanksScene.Load takes: a key line, a display-name line, a line
    /// starting with # and key = value entries. A value starting with $ names another key, so
    /// Over_Button_Restart shows Restart_Word's text, as the later assert on restart.text checks.
    /// </summary>
    const string Russian = "russian\nРусский\n# made by the test\nSettings_Panel_Title = Настройки\n"
        + "Over_Button_Restart = $Restart_Word\nRestart_Word = Заново\n";

    /// <summary>
    /// Captured when the instance is built, before any test changes it, so Dispose can put it back.
    /// </summary>
    readonly CultureInfo culture = CultureInfo.CurrentUICulture;

    public LanguageAndSoundTests()
    {
        // xUnit builds one instance per test, so each test starts on a freshly reset engine.
        Engine.Reset();
    }

    public void Dispose()
    {
        CultureInfo.CurrentUICulture = culture;
        // Cleared because the language theory sets them and they stay set for the whole process.
        Environment.SetEnvironmentVariable("STEAM_OFFLINE", null);
        Environment.SetEnvironmentVariable("STEAM_LANGUAGE", null);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(1f / 60f);
        }
    }

    /// <summary>The stand-in's instance keeps what the game sets on it; nothing in the game reads it back.</summary>
    internal static T Kept<T>(FMOD.Studio.EventInstance evt, string field)
    {
        // Reads a private instance field by reflection; a wrong field name makes GetField return
        // null so GetValue throws, and a wrong T fails the cast.
        return (T)typeof(FMOD.Studio.EventInstance).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(evt);
    }

    static PLAYBACK_STATE State(FMOD.Studio.EventInstance evt)
    {
        PLAYBACK_STATE state;
        // The result code from getPlaybackState is ignored; only the out value is returned.
        evt.getPlaybackState(out state);
        return state;
    }

    static UILabel Label(string key, UILocalizedText.UITextTransform transform, int maxWidth)
    {
        var go = new GameObject(key);
        // Each label gets size 30 and a font object of its own, so a test can check that switching
        // language and back restores that exact font and size; maxWidth 0 leaves the size alone,
        // as the title's 30 in English shows.
        var label = go.AddComponent<UILabel>();
        label.fontSize = 30;
        label.bitmapFont = new GameObject(key + " font").AddComponent<UIFont>();
        var text = go.AddComponent<UILocalizedText>();
        text.key = key;
        text.textTransform = transform;
        text.maxWidth = maxWidth;
        return label;
    }

    [Fact]
    public void LabelsFollowTheLanguage()
    {
        UILabel title = null, restart = null;
        BanksScene.Load(i18n =>
        {
            title = Label("Settings_Panel_Title", UILocalizedText.UITextTransform.Uppercase, 0);
            restart = Label("Over_Button_Restart", UILocalizedText.UITextTransform.None, 80);
        }, Russian);
        UIFont titleFont = title.bitmapFont, restartFont = restart.bitmapFont;
        Assert.Equal("SETTINGS", title.text);
        // With maxWidth 80 the English restart text already shrinks from 30 to 22; in Russian it
        // ends at 14, and the uppercased title, moved to a TrueType font, ends at 22.
        Assert.Equal(22, restart.fontSize);

        // forceLang takes precedence over systemLang; clearing it and applying again returns to
        // the system language.
        var settings = new GameSettings { systemLang = I18n.GetSystemLang().Key, forceLang = "russian" };
        settings.ApplyLang();
        Assert.Equal("НАСТРОЙКИ", title.text);
        Assert.Equal("Заново", restart.text);
        Assert.NotNull(title.trueTypeFont);
        Assert.Equal(22, title.fontSize);
        Assert.Equal(14, restart.fontSize);

        settings.forceLang = null;
        settings.ApplyLang();
        Assert.Equal("SETTINGS", title.text);
        Assert.Equal("Restart", restart.text);
        Assert.Same(titleFont, title.bitmapFont);
        Assert.Same(restartFont, restart.bitmapFont);
        Assert.Equal(30, title.fontSize);
        Assert.Equal(22, restart.fontSize);
    }

    [Fact]
    public void WithoutI18nInTheSceneStringsAreEmpty()
    {
        // No BanksScene.Load runs here, so no I18n exists and lookups return the empty string
        // rather than throwing.
        Assert.Equal(string.Empty, I18n.GetString("Over_Button_Restart"));
        Assert.Equal(string.Empty, BossScript.GetCatchPhrase(ShipEnum.Mothership));
    }

    [Theory]
    [InlineData("russian", "de-DE", "english", "russian")]
    [InlineData("", "ru-RU", null, "russian")]
    [InlineData("", "en-US", "russian", "russian")]
    [InlineData("", "ru-RU", "polish", "english")]
    [InlineData("", "de-DE", null, "english")]
    public void LanguageIsForcedElseSystemElseSteamElseDefault(string forceLang, string system, string steam, string expected)
    {
        CultureInfo.CurrentUICulture = new CultureInfo(system);
        // STEAM_OFFLINE is set only for rows with no Steam language. Traced rows: a forced
        // language wins; with none forced, an online Steam language wins over the culture (en-US
        // with russian gives russian), and an unknown one gives english even on ru-RU; with Steam
        // offline, the culture decides (ru-RU gives russian, de-DE gives english).
        Environment.SetEnvironmentVariable("STEAM_OFFLINE", steam == null ? "1" : null);
        Environment.SetEnvironmentVariable("STEAM_LANGUAGE", steam);

        BanksScene.Load(i18n => i18n.forceLang = forceLang, Russian);

        Assert.Equal(expected, I18n.GetCurrentLang().Key);
    }

    static GameObject Generator(string name)
    {
        var generator = new GameObject(name);
        generator.transform.position = new Vector3(3f, 2f, 0f);
        var sound = generator.AddComponent<SoundInSceneScript>();
        // Loops GeneratorLoop from (3, 2); the test later moves the object to check that the
        // emitter follows it.
        sound.eventName = SoundsList.GeneratorLoop;
        sound.loop = true;
        return generator;
    }

    [Fact]
    public void SoundFollowsItsObjectAndOnlyItsEmitterGoesWhenItStops()
    {
        GameObject generator = null, other = null;
        BanksScene.Load(i18n =>
        {
            other = Generator("Other");
            generator = Generator("Generator");
        });
        // One frame is needed before the emitter exists and its event is playing.
        Frames(1);
        var emitter = generator.GetComponent<FMODOneShotEventEmitter>();
        FMOD.Studio.EventInstance evt = emitter.evt;
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(evt));
        Assert.Equal(new Vector3(3f, 2f, 0f), Kept<FMOD.ATTRIBUTES_3D>(evt, "attributes").position);

        generator.transform.position = new Vector3(5f, 2f, 0f);
        Frames(1);
        Assert.Equal(new Vector3(5f, 2f, 0f), Kept<FMOD.ATTRIBUTES_3D>(evt, "attributes").position);

        evt.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        Frames(1);
        // Uses == null rather than Assert.Null because Unity's overloaded == reports a destroyed
        // component as null while the C# reference itself is not.
        Assert.True(generator.GetComponent<FMODOneShotEventEmitter>() == null);
        Assert.True(generator.GetComponent<SoundInSceneScript>() == null);
        // The other generator with the same sound plays on.
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(other.GetComponent<FMODOneShotEventEmitter>().evt));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SoundNamesIgnoreCaseMissingOnesPlayNothingAndVolumesReachTheFaders()
    {
        BanksScene.Load(null);
        var ship = new GameObject("Ship");
        Frames(1);

        // Console.Error is swapped for a StringWriter to catch the missing-sound message, and
        // restored in finally so a failing assert does not leave it redirected.
        TextWriter console = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            Assert.Null(SoundsBank.Play("no_such_sound", ship.transform));
        }
        finally
        {
            Console.SetError(console);
        }
        Assert.Contains("MISSING SOUND [no_such_sound]", log.ToString());
        Assert.Empty(ship.transform.GetComponents<FMODOneShotEventEmitter>());

        // Play and Stop are given the name in different casing, so the lookup ignores case; once
        // the sound is stopped, no emitter is left on the ship.
        FMOD.Studio.EventInstance shield = SoundsBank.Play("SHIELDER_LP", ship.transform);
        Frames(1);
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(shield));
        SoundsBank.Stop("Shielder_Lp");
        Frames(1);
        Assert.Equal(PLAYBACK_STATE.STOPPED, State(shield));
        Assert.Empty(ship.transform.GetComponents<FMODOneShotEventEmitter>());

        var settings = new GameSettings { soundVolume = 1.4f, musicVolume = 0.25f };
        // A sound volume of 1.4 reaches the fader clamped to 1, while 0.25 passes through
        // unchanged.
        settings.ApplySoundVolume();
        settings.ApplyMusicVolume();
        Assert.Equal(1f, SoundsBank.instance.SfxVolume);
        Assert.Equal(0.25f, SoundsBank.instance.MusicVolume);
    }

    [Fact]
    public void MusicRequestSwitchesTheEventAndSetsTheBoss()
    {
        MusicPlayer player = null;
        BanksScene.Load(i18n =>
        {
            player = new GameObject("Music").AddComponent<MusicPlayer>();
            player.menuMusicAsset = new FMODAsset { name = "menu", path = "event:/Music/Menu" };
            player.gameMusicAsset = new FMODAsset { name = "game", path = "event:/Music/Game" };
        });
        MusicPlayer.PlayMenuMusic();
        // Two frames follow each of the first two requests; one frame is enough for the
        // PlayGameMusic request later.
        Frames(2);
        FMOD.Studio.EventInstance menu = player.GetComponent<FMODOneShotEventEmitter>().evt;
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(menu));

        MusicPlayer.PlayBossMusic(3);
        Frames(2);
        // The boss request stops the menu event and leaves exactly one emitter, playing the game
        // event with its boss and state parameters set.
        Assert.Equal(PLAYBACK_STATE.STOPPED, State(menu));
        FMOD.Studio.EventInstance game = Assert.Single(player.GetComponents<FMODOneShotEventEmitter>()).evt;
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(game));
        Assert.Equal(2f, Kept<Dictionary<string, float>>(game, "parameters")["boss"]);
        Assert.Equal(1f, Kept<Dictionary<string, float>>(game, "parameters")["state"]);

        MusicPlayer.PlayGameMusic(9);
        Frames(1);
        // A game-music request while the game event is playing keeps the same instance and only
        // updates its parameters.
        Assert.Same(game, Assert.Single(player.GetComponents<FMODOneShotEventEmitter>()).evt);
        Assert.Equal(42f, Kept<Dictionary<string, float>>(game, "parameters")["boss"]);
        Assert.Equal(7f, Kept<Dictionary<string, float>>(game, "parameters")["level"]);
    }
}
