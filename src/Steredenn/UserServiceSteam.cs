/*
 * Adapts the Steam client to the game's UserService. RequestSignIn sets User to a Steam-backed
 * user when SteamManager is initialized and to an anonymous LocalUser otherwise, and it raises the
 * sign-in event in both cases. The other overrides do little: name lookup hands null to the
 * callback, user selection and presence just invoke their callback, and ShowPlayerCard opens the
 * Steam overlay only when given a CSteamID.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Steamworks;

namespace Fenrirex.Steredenn
{
	public class UserServiceSteam : UserService
	{
		private SteredennSteamUser steamUser;
		private ILocalUser user;
		
		public UserServiceSteam()
		{
		}

		public override bool DisplayUser { get { return false; } }

		public override ILocalUser User { get { return user; } }

		public SteredennSteamUser SteamUser { get { return steamUser; } }

		public override void RequestSignIn(bool force)
		{
			if (SteamManager.Initialized)
			{
				steamUser = new SteredennSteamUser();
				// The Steam user fills both the SteamUser and the User properties. In the
				// anonymous branch, SteamUser stays null.
				user = SteamUser;
				Logger.Log("STEAM - User found " + steamUser.userName + " " + steamUser.id);
				
				RaiseUserSignIn ();
			}
			else
			{
				Logger.LogError("STEAM - User NOT found. Using anonymous profile.", "red");
				user = new LocalUser();
				
				RaiseUserSignIn ();
			}
		}

		public override void IdsToNames(string[] users, Action<Dictionary<string, string>> callback)
		{
			if (null != callback) callback(null);
		}

		public override void ShowPlayerCard(object userId)
		{
			if (userId is CSteamID)
			{
				var id = (CSteamID)userId;
				SteamFriends.ActivateGameOverlayToUser("steamid", id);
			}
		}
		
		public override void ShowUserSelection(Action callback)
		{
			if (null != callback) callback();
		}

		public override void SetPresence(string presence, Action callback = null)
		{
			if (null != callback) callback();
		}
	}
}
