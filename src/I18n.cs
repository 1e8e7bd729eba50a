/*
 * Turns text assets into LanguageStrings through the Bank base class, picks an active language,
 * and answers string lookups for labels. When a key is missing, it falls back to a default
 * language. LoadData resolves the default language first, then the forced or detected one, and
 * hands the result to SetLanguage. SetLanguage rebuilds that language's lookup cache and raises
 * OnLanguageChanged so subscribers can refresh. All static members go through the shared instance,
 * and most of them log through ReportMissing and return an empty or null result when there is
 * none.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    ///     Object which reads localized strings from text files and provides them to the UILocalizedText instances.
    /// </summary>
    public class I18n : Bank<LanguageStrings, TextAsset, I18n>
    {
        /// <summary>
        /// Fallback id used by GetSystemLang when the platform language can't be read. Like every
        /// id, it is matched ignoring case against each file's first line.
        /// </summary>
        private static string DEFAULT_LANG_ID = "english";

        /// <summary>
        /// Language used for missing keys. LoadData caches it before anything else, so it has to
        /// match the first line of a loaded file.
        /// </summary>
        [HeaderAttribute("Lang")]
        public string defaultLang = "english";
        /// <summary>
        /// When not empty, this overrides the platform language in LoadData, SetDefaultLanguage and
        /// GetSystemLang. GetSystemLang still replaces it with the Steam language whenever Steam is
        /// initialized.
        /// </summary>
        public string forceLang = "english";
        /// <summary>
        /// Language read by GetString and HasString; it is set only through SetLanguage.
        /// </summary>
        private LanguageStrings activeLanguage;


        /// <summary>
        /// Language searched when the active one lacks a key; it is resolved once in LoadData.
        /// </summary>
        private LanguageStrings defaultLanguage;


        /// <summary>
        /// Raised after every SetLanguage call; UILocalizedText instances re-read their text when
        /// it fires.
        /// </summary>
        public event Action OnLanguageChanged;

        /// <summary>
        /// Names each entry after its asset, but lookups by language use the id on the file's first
        /// line, not this name.
        /// </summary>
        protected override string NameFor(TextAsset source)
        {
            return source.name;
        }

        /// <summary>
        /// Parses with variable replacement on, so '$name' values are already resolved before any
        /// lookup.
        /// </summary>
        protected override LanguageStrings ExtractFrom(TextAsset source)
        {
            return LanguageStrings.Load(source);
        }

        protected override void LoadData()
        {
            base.LoadData();


            // Cached before the active language because GetString falls back to it.
            defaultLanguage = GetLangFile(defaultLang);
            defaultLanguage.BuildCache();

            string langName = null;
            // forceLang wins. Otherwise the detected id is used and its display name logged.
            if (!string.IsNullOrEmpty(forceLang))
            {
                langName = forceLang;
            }
            else
            {
                KeyValuePair<string, string> systemLang = GetSystemLang();
                langName = systemLang.Key;
                Logger.Log("I18N - Local language: [" + systemLang.Value + "]", "yellow");
            }
            LanguageStrings lang = GetLangFile(langName);
            // An unknown forced or detected id falls back to the default language instead of
            // leaving activeLanguage unset.
            if (lang == null)
            {
                lang = defaultLanguage;
            }
            SetLanguage(lang);
        }

        /// <summary>
        /// Linear search over the loaded languages, comparing the id from each file's first line
        /// while ignoring case, so 'English' finds a file starting with 'english'. It returns the
        /// first match in dictionary order, or null after a warning.
        /// </summary>
        private static LanguageStrings GetLangFile(string lang)
        {
            if (instance == null)
            {
                ReportMissing();
                return null;
            }
            LanguageStrings item =
                instance.data.Where(d => d.Value.language.Equals(lang, StringComparison.OrdinalIgnoreCase))
                    .Select(d => d.Value)
                    .FirstOrDefault();
            if (item == null)
            {
                Logger.LogWarning("i18n - MISSING LANG [" + lang + "]!");
            }
            return item;
        }

        /// <summary>
        /// Reapplies forceLang, or the detected language if forceLang is empty. An id with no file
        /// leaves the current language as it was, because SetLanguage(string) ignores a null
        /// result.
        /// </summary>
        public static void SetDefaultLanguage()
        {
            if (instance == null)
            {
                ReportMissing();
                return;
            }
            SetLanguage(string.IsNullOrEmpty(instance.forceLang) ? GetSystemLang().Key : instance.forceLang);
        }

        public static void SetLanguage(string lang)
        {
            LanguageStrings item = GetLangFile(lang);
            if (item != null)
            {
                SetLanguage(item);
            }
        }

        /// <summary>
        /// Rebuilds the cache on every call, then runs the listeners synchronously after the
        /// switch.
        /// </summary>
        public static void SetLanguage(LanguageStrings lang)
        {
            instance.activeLanguage = lang;
            instance.activeLanguage.BuildCache();
            Logger.Log("i18n - Language set to [" + instance.activeLanguage + "]", "yellow");
            if (instance.OnLanguageChanged != null)
            {
                instance.OnLanguageChanged();
            }
        }

        public static string GetString(string key)
        {
            if (instance == null)
            {
                ReportMissing();
                return string.Empty;
            }
            return GetString(key, instance.activeLanguage);
        }

        public static bool HasString(string key)
        {
            if (instance == null)
            {
                ReportMissing();
                return false;
            }
            // Scans the active language's raw list ignoring case and never consults the default
            // language, so it can be false where GetString still returns fallback text.
            return instance.activeLanguage.ContainsKey(key);
        }

        /// <summary>
        /// A key defined once returns that value; a key defined several times returns a pick made
        /// by GameRandom.Range on each call. A miss outside the default language logs a warning and
        /// retries in the default. A miss there logs an error and returns empty. Null or empty keys
        /// return empty without logging.
        /// </summary>
        public static string GetString(string key, LanguageStrings langToInspect)
        {
            if (instance == null)
            {
                ReportMissing();
                return string.Empty;
            }
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            var list = langToInspect.GetString(key);
            if (list != null && list.Count == 1)
            {
                return list[0];
            }
            if (list != null && list.Count > 0)
            {
                return list[GameRandom.Range(0, list.Count)];
            }
            // This is a reference comparison, and the retry passes defaultLanguage itself, so the
            // recursion goes at most one level deep.
            if (langToInspect != instance.defaultLanguage)
            {
                Logger.LogWarning("i18n - [" + langToInspect + "] String [" + key + "] not found! Looking in defaut...");
                return GetString(key, instance.defaultLanguage);
            }
            Logger.LogError("i18n - [" + langToInspect + "] String [" + key + "] not found!");
            return string.Empty;
        }

        /// <summary>
        /// Pairs each loaded language's id with its display name, in dictionary enumeration order.
        /// </summary>
        public static KeyValuePair<string, string>[] GetLangs()
        {
            if (instance == null)
            {
                ReportMissing();
                return null;
            }
            Dictionary<string, LanguageStrings> langs = instance.data;
            return langs.Select(d => new KeyValuePair<string, string>(d.Value.language, d.Value.displayName)).ToArray();
        }

        /// <summary>
        /// Returns a default pair, with null key and value, when no instance exists.
        /// </summary>
        public static KeyValuePair<string, string> GetCurrentLang()
        {
            if (instance == null)
            {
                ReportMissing();
                return new KeyValuePair<string, string>();
            }
            return new KeyValuePair<string, string>(instance.activeLanguage.language, instance.activeLanguage.displayName);
        }

        /// <summary>
        /// Priority, lowest to highest: DEFAULT_LANG_ID, the Application.systemLanguage name,
        /// forceLang, then the Steam game language. Steam ids are mapped to file ids, e.g.
        /// 'koreana' to 'korean' and both Chinese variants to 'chinese'; any other Steam value
        /// becomes 'english'. The value part is the matching file's display name, or the id itself
        /// if nothing matches or no instance exists.
        /// </summary>
        public static KeyValuePair<string, string> GetSystemLang()
        {
            string systemLang = DEFAULT_LANG_ID;
            try
            {
                // Enum names such as 'French' still match a file starting with 'french', because
                // GetLangFile ignores case.
                systemLang = Application.systemLanguage.ToString();
            }
            catch (Exception)
            {
                systemLang = DEFAULT_LANG_ID;
            }
            if (instance != null && !string.IsNullOrEmpty(instance.forceLang))
            {
                systemLang = instance.forceLang;
            }
            if (SteamManager.Initialized)
            {
                try
                {
                    string steamLang = Steamworks.SteamApps.GetCurrentGameLanguage();
                    steamLang = steamLang.ToLower();
                    switch (steamLang)
                    {
                        case "brazilian":
                            systemLang = "brazilian";
                            break;
                        case "english":
                            systemLang = "english";
                            break;
                        case "french":
                            systemLang = "french";
                            break;
                        case "german":
                            systemLang = "german";
                            break;
                        case "italian":
                            systemLang = "italian";
                            break;
                        case "japanese":
                            systemLang = "japanese";
                            break;
                        case "koreana":
                            systemLang = "korean";
                            break;
                        case "russian":
                            systemLang = "russian";
                            break;
                        case "spanish":
                            systemLang = "spanish";
                            break;
                        case "schinese":
                        case "tchinese":
                            systemLang = "chinese";
                            break;
                        default:
                            systemLang = "english";
                            break;
                    }
                }
                catch (Exception e)
                {
                    // If Steam throws, the value chosen before the Steam step is kept.
                    Logger.LogError("I18N - Invalid Steam language");
                    Logger.LogException(e);
                }
            }
            string systemDisplayName = systemLang;
            if (instance != null)
            {
                LanguageStrings item = GetLangFile(systemLang);

                if (item != null)
                {
                    systemDisplayName = item.displayName;
                }
            }

            return new KeyValuePair<string, string>(systemLang, systemDisplayName);
        }

        /// <summary>
        /// Only logs; each caller returns its own empty result.
        /// </summary>
        internal static void ReportMissing()
        {
            if (instance == null)
            {
                Logger.LogWarning("Missing i18n script in the scene! Please add one and configure it before looking for a string.");
            }
        }
    }
}
