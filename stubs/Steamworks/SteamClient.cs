// Stand-in for Steamworks.NET: SteamUser, SteamFriends, SteamApps and SteamUtils for the one local user.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUser
    {
        /// <summary>The environment variable STEAM_USER_ID (a 64-bit id), else one fixed individual account id.</summary>
        public static CSteamID GetSteamID()
        {
            ulong id;
            if (!ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out id))
            {
                id = 76561197960265729UL;
            }
            return new CSteamID(id);
        }
    }

    public static class SteamFriends
    {
        /// <summary>Persona names last seen for each user (recorded when they upload a score).</summary>
        internal static readonly Dictionary<ulong, string> names = new Dictionary<ulong, string>();

        /// <summary>The environment variable STEAM_PERSONA, else "Player".</summary>
        public static string GetPersonaName()
        {
            var name = Environment.GetEnvironmentVariable("STEAM_PERSONA");
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend.m_SteamID == SteamUser.GetSteamID().m_SteamID)
            {
                return GetPersonaName();
            }
            string name;
            return names.TryGetValue(steamIDFriend.m_SteamID, out name) ? name : "[unknown]";
        }

        /// <summary>No user has an avatar here: 0 is Steam's "no image" handle.</summary>
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
        {
            return 0;
        }

        /// <summary>There is no overlay to open.</summary>
        public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID)
        {
        }
    }

    public static class SteamApps
    {
        /// <summary>The environment variable STEAM_LANGUAGE, else "english".</summary>
        public static string GetCurrentGameLanguage()
        {
            var language = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
            return string.IsNullOrEmpty(language) ? "english" : language;
        }
    }

    public static class SteamUtils
    {
        /// <summary>The app id this stand-in runs as: Valve's public test app, 480.</summary>
        public static uint GetAppID()
        {
            return 480;
        }

        /// <summary>Only image handle 0 ("none") exists, so no image has a size.</summary>
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            return false;
        }
    }
}
