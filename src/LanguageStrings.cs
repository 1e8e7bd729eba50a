/*
 * Parses a plain-text language file into key/value pairs and serves lookups from a dictionary that
 * is built on demand. The file's first line is the language id, the second its display name, and
 * each later line that is neither blank nor starts with '#' is 'key=value'. After parsing, a value
 * starting with '$' is replaced by the value of the key it names. BuildCache groups values by key
 * so one key can hold several alternatives, and GetString builds the cache on first use if needed.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// One key/value pair from a file line; Load may rewrite value when resolving '$' references.
    /// </summary>
    [Serializable]
    public class LangString
    {
        public string key;
        public string value;

        public LangString() { }

        public LangString(string k, string v)
        {
            key = k;
            value = v;
        }
    };

    public class LanguageStrings
    {
        public string language = "english";
        public string displayName = "english";
        public List<LangString> strings;
        /// <summary>
        /// Maps each key to all values listed under it, in file order. It stays null until
        /// BuildCache or the first GetString.
        /// </summary>
        private Dictionary<string, List<string>> index;

        /// <summary>
        /// Rebuilds from scratch, so two 'greet=' lines give a list of two values. Keys are matched
        /// exactly, including case.
        /// </summary>
        public void BuildCache()
        {
            index = new Dictionary<string, List<string>>();
            foreach (LangString pair in this.strings)
            {
                if (!index.ContainsKey(pair.key))
                {
                    index.Add(pair.key, new List<string>());
                }
                index[pair.key].Add(pair.value);
            }
        }

        /// <summary>
        /// Returns the cached list itself. For an unknown key it returns null, because TryGetValue
        /// overwrites the new list with null.
        /// </summary>
        public List<string> GetString(string key)
        {
            if (index == null)
            {
                BuildCache();
            }
            var value = new List<string>();
            index.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Scans strings ignoring case, so it works before BuildCache and can match keys that the
        /// case-sensitive index would miss.
        /// </summary>
        public bool ContainsKey(string key)
        {
            foreach (LangString pair in this.strings)
            {
                if (string.Equals(pair.key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every line, blank ones included, advances lineCount, so a logged number is the 1-based
        /// line in the file. The first two lines are taken as they are apart from removing '\r',
        /// even when blank.
        /// </summary>
        public static LanguageStrings Load(TextAsset t, bool replaceVariable = true)
        {
            LanguageStrings lang = new LanguageStrings();
            lang.language = "unknown";
            lang.strings = new List<LangString>();
            int lineCount = 0;
            string[] lines = t.text.Split(new[] { "\n" }, StringSplitOptions.None);
            string line;
            foreach (var l in lines)
            {
                line = l.Replace("\r", string.Empty);
                lineCount++;

                if (lineCount == 1)
                {
                    lang.language = line;
                }
                else if (lineCount == 2)
                {
                    lang.displayName = line;
                }
                else
                {
                    if (IsEmpty(line) || IsComment(line))
                    {
                        continue;
                    }

                    // Only the first two pieces are kept: 'a=b=c' stores key 'a' with value 'b'. A
                    // line without '=' is logged and skipped.
                    var keyval = line.Split('=');

                    if (keyval.Length < 2)
                    {
                        Logger.LogError("LANG - line " + lineCount + ": invalid key=value line. ");
                        continue;
                    }

                    string key = keyval[0].Trim();
                    string value = keyval[1].Trim();

                    lang.strings.Add(new LangString(key, value));
                }
            }
            // A value starting with '$' names another key in the same file; chains are followed
            // and an unknown name, or a chain that loops back on itself, yields an empty string.
            if (replaceVariable)
            {
                foreach (LangString pair in lang.strings)
                {
                    pair.value = ConvertVariableToValue(lang, pair.value);
                }
            }
            return lang;
        }

        /// <summary>
        /// Removes every '$', not just the leading one, then uses the first entry whose key matches
        /// exactly. A value without a leading '$' comes back unchanged.
        /// </summary>
        private static string ConvertVariableToValue(LanguageStrings lang, string pattern, int depth = 0)
        {
            if (IsVariable(pattern) == false)
            {
                return pattern;
            }
            string key = pattern.Replace("$", string.Empty);
            foreach (LangString pair in lang.strings)
            {
                if (pair.key == key)
                {
                    if (IsVariable(pair.value))
                    {
                        // A chain longer than the file's strings has looped.
                        return depth < lang.strings.Count ? ConvertVariableToValue(lang, pair.value, depth + 1) : string.Empty;
                    }
                    return pair.value;
                }
            }
            return string.Empty;
        }
        private static bool IsVariable(string data)
        {
            // Only a leading '$' counts, so 'cost $5' stays a plain value.
            return data != null && data.IndexOf('$') == 0;
        }
        private static bool IsEmpty(string line)
        {
            return string.IsNullOrEmpty(line) || line.Trim().Length == 0;
        }
        /// <summary>
        /// A comment is a line whose first non-space character is '#'.
        /// </summary>
        private static bool IsComment(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }
            string trimLine = line.Trim();
            if (trimLine.Length == 0)
            {
                return false;
            }
            return trimLine.Substring(0, 1) == "#";
        }

        public override string ToString()
        {
            return this.language.ToString();
        }
    }
}
