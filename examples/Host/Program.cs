// The start: does the engine's part for the boot scene (creates the objects that the scene holds and
// sets their fields), then runs frames until the save is loaded and the settings are applied.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main()
    {
        bool loaded = false;
        GameSaveHandler.OnLoadComplete += () => loaded = true;

        Engine.RegisterScene("Boot", BuildBootScene);
        SceneManager.LoadScene("Boot");
        for (int frame = 0; frame < 600 && !loaded; frame++)
        {
            Engine.Frame(1f / 60f);
        }

        if (!loaded)
        {
            Logger.LogError("HOST - the save never loaded", "red");
            return 1;
        }
        Logger.Log("HOST - settings applied: resolution " + Screen.width + "x" + Screen.height
            + ", sound volume " + SoundsBank.instance.SfxVolume + ", music volume " + SoundsBank.instance.MusicVolume
            + ", language " + I18n.GetCurrentLang().Value, "green");
        return 0;
    }

    /// <summary>
    /// The boot scene: the initializer, the game script, the language bank with its file and the sound bank.
    /// </summary>
    public static void BuildBootScene()
    {
        string english = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Lang", "english.txt"));
        var i18n = new GameObject("I18n").AddComponent<I18n>();
        i18n.dataName = "Lang";
        i18n.sources = new List<TextAsset> { new TextAsset(english) { name = "english" } };

        var sounds = new GameObject("SoundsBank").AddComponent<SoundsBank>();
        sounds.dataName = "Sounds";
        sounds.sources = typeof(SoundsList).GetFields().Select(f => f.GetValue(null) as string).Where(n => n != null).Distinct()
            .Select(n => new FMODAsset { name = n, path = "event:/" + n }).ToList();
        new GameObject("Game").AddComponent<SteredennGameScript>();
        new GameObject("Initializer").AddComponent<SteredennInitializerScript>();
    }
}
