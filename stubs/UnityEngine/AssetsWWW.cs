// Stand-in for the Unity engine: WWW (file:// urls read the file; there is no network, so any other url fails with "offline").
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>Completes in the constructor; as a yield value it waits while not done (never, here).</summary>
    public class WWW : IEnumerator
    {
        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is UriFormatException)
                {
                    error = e.Message;
                }
            }
            else
            {
                error = "offline";
            }
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return true; } }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !isDone; }
        void IEnumerator.Reset() { }
    }
}
