/*
 * Fetches a version text from a primary address, falling back to a second address if that fails,
 * and parses it into a major number and a minor number. When the fetched version is newer, it
 * pushes the download-panel action onto StartPanel's stacked sub-views. A separate coroutine loads
 * the "Expired" scene once a fixed expiry date has passed. The component removes itself in Awake.
 */
namespace Fenrirex.Steredenn
{
    using System;
    using System.Collections;
    using System.Globalization;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class VersionChecker : MonoBehaviour
    {
        #region Constants

        public const bool IS_EXPIRABLE = false;
        public static readonly String CURRENT_VERSION = "1.2.3";
        public static readonly String SUFFIX = string.Empty;

        #endregion

        #region Fields

        /// <summary>
        /// Replaced by the trimmed server text before parsing, so it keeps that text even when
        /// parsing then fails.
        /// </summary>
        public static string NEWEST_VERSION = CURRENT_VERSION;

        public StartPanel startPanel;
        public BetaDownloadPanel downloadPanel;

        private struct Version
        { 
            public float major;
            public float minor;

            public Version(float major, float minor)
            {
                this.major = major;
                this.minor = minor;
            }

            /// <summary>
            /// Major is the text before the first dot, and minor is the rest after removing the
            /// major number and a dot. For example, "1.2.3" gives major 1, then "2.3" gives minor
            /// 2.3.
            /// </summary>
            public Version(string version)
            {
                this.major = float.Parse(version.Split('.')[0], NumberStyles.Any, CultureInfo.InvariantCulture);
                this.minor = float.Parse(version.Replace(major + ".", string.Empty), NumberStyles.Any, CultureInfo.InvariantCulture);
            }
        }

        private Version currentVersion = new Version(CURRENT_VERSION);

        private Action showDownloadPanel;

        private DateTime ExpirationDate = new DateTime(2015, 10, 1);

        #endregion

        #region Unity

        private void Awake()
        {
            // Removes this component only, not its GameObject.
            Destroy(this);
        }

        #endregion

        #region Private Methods

        private IEnumerator CheckVersion()
        {

            string content = string.Empty;

            //// Try to fetch data from the primary webserver
            string version = string.Empty;
            WWW check1 = new WWW("http://updates.example/version.txt");
            yield return check1;

            // The second address is tried only when the first request reports an error; if both
            // fail, content stays empty.
            if (!string.IsNullOrEmpty(check1.error))
            {
                //// Try to fetch data from secondary URL.
                WWW check2 = new WWW("http://mirror.example/version.txt");
                yield return check2;
                if (string.IsNullOrEmpty(check2.error))
                {
                    content = check2.text;
                }
                else
                {
                    // THIS IS EXPECTED ON OFFLINE BUILDS
                }
            }
            else
            {
                content = check1.text;
            }

            // Empty content skips the comparison entirely, so no panel is shown.
            if (!string.IsNullOrEmpty(content))
            {
                try
                {
                    NEWEST_VERSION = content.Trim();
                    Version newVersion = new Version(content);

                    Logger.Log("STEREDENN - Version: " + newVersion.major + "." + newVersion.minor.ToString("00.0"), "default");

                    // A version counts as newer if either part is greater. For example, current
                    // (1, 2.3) against a fetched "1.3" (1, 3) is newer because 3 > 2.3.
                    if (newVersion.major > currentVersion.major || newVersion.minor > currentVersion.minor)
                    {
                        // The panel is queued only when a show action has been assigned.
                        if(showDownloadPanel != null)
                            StartPanel.StackedSubViews.Push(showDownloadPanel);
                    }
                    else
                    {
                        // No update here, keep going
                    }
                }
                catch (FormatException)
                {
                    // Only a FormatException is caught here; any other exception from parsing is
                    // not.
                    Logger.LogError("STEREDENN - Beta: unable to retrieve version from server.", "red");
                }
            }
        }

        private IEnumerator CheckExpiration()
        {
            // Whole days left until ExpirationDate, computed from the local clock; past that date
            // the count is negative.
            int daysLeft = (ExpirationDate - DateTime.Now).Days;
            Debug.Log("STEREDENN - Beta: " + daysLeft + " days left.");
            if (daysLeft < 0)
            {
                SceneManager.LoadScene("Expired");
            }

            yield return null;
        }

        #endregion
    }
}
