using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A scene with the two banks of the boot scene, made as examples/Host makes them: I18n with src/Lang/english.txt
/// plus any language file a test writes (its first line is its id), and SoundsBank with the SoundsList sounds.
/// The test adds the rest of the scene in <c>rest</c> (the I18n is handed over before it wakes); everything wakes
/// once the scene is built, the banks first.
/// </summary>
public static class BanksScene
{
    public static void Load(Action<I18n> rest, params string[] languageFiles)
    {
        Engine.RegisterScene("Banks", () =>
        {
            var i18n = new GameObject("I18n").AddComponent<I18n>();
            i18n.dataName = "Lang";
            string english = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Lang", "english.txt"));
            i18n.sources = new List<TextAsset> { new TextAsset(english) { name = "english" } };
            i18n.sources.AddRange(languageFiles.Select(text => new TextAsset(text) { name = text.Split('\n')[0] }));

            var sounds = new GameObject("SoundsBank").AddComponent<SoundsBank>();
            sounds.dataName = "Sounds";
            sounds.sources = typeof(SoundsList).GetFields().Select(f => f.GetValue(null) as string).Where(n => n != null).Distinct()
                .Select(n => new FMODAsset { name = n, path = "event:/" + n }).ToList();

            if (rest != null)
            {
                rest(i18n);
            }
        });
        SceneManager.LoadScene("Banks");
    }
}
