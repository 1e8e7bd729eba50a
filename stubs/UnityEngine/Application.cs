// Stand-in for the Unity engine: Application, QualitySettings, PlayerPrefs (in memory), Debug, Resources, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// Always true here. Unity reports false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The environment variable PERSISTENT_DATA_PATH, else ~/.persistent-data (created on first use).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".persistent-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>From the current UI culture (English name of its language), Unknown when it is not listed.</summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage lang) ? lang : SystemLanguage.Unknown;

        /// <summary>Sends OnApplicationQuit and sets Engine.QuitRequested; the host stops its loop.</summary>
        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit");
            Engine.QuitRequested = true;
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            QualitySettings.vSyncCount = 0;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Resources.builtins.Clear();
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    /// <summary>Kept in memory for the process (Engine.Reset clears it).</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        /// <summary>
        /// Does nothing here, and the values are lost when the process ends. Unity writes the
        /// preferences to disk.
        /// </summary>
        public static void Save()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// The context is ignored here. Unity uses it to link the message to that object in the
        /// editor.
        /// </summary>
        public static void LogError(object message, Object context = null)
        {
            Console.Error.WriteLine("ERROR: " + message);
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> builtins = new Dictionary<string, Object>();

        /// <summary>A blank asset of the asked type named after the path (the same one for the same type and path).</summary>
        public static Object GetBuiltinResource(Type type, string path)
        {
            string key = type.FullName + "/" + path;
            if (!builtins.TryGetValue(key, out Object asset))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = path;
                builtins[key] = asset;
            }
            return asset;
        }
    }

    public class ScriptableObject : Object
    {
    }
}
