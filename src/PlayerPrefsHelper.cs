#region using

using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// Stores a serializable object under a PlayerPrefs key, as BinaryFormatter bytes in base64
    /// text, and reads it back.
    /// </summary>
    public static class PlayerPrefsHelper
    {
        public static void Save(string key, object value)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                PlayerPrefs.SetString(key, Convert.ToBase64String(stream.ToArray()));
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Null when nothing is stored under the key. Corrupt data throws (FormatException,
        /// SerializationException or InvalidCastException); callers catch it.
        /// </summary>
        public static T Load<T>(string key) where T : class
        {
            if (!PlayerPrefs.HasKey(key))
                return null;

            string data = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(data))
                return null;

            using (var stream = new MemoryStream(Convert.FromBase64String(data)))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
