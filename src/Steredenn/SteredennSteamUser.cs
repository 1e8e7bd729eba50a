/*
 * Presents the signed-in Steam user as a Unity social profile, with the persona name, Steam ID and
 * avatar read once at construction. It also offers GetAvatar, which LeaderboardSteam uses for row
 * images.
 */
namespace Fenrirex.Steredenn
{
	using System;

	using UnityEngine;
	using UnityEngine.SocialPlatforms;
	
	using Steamworks;

	public class SteredennSteamUser : IUserProfile, ILocalUser
	{
		CSteamID steamId;

		/// <summary>
		/// Every value is read from Steam here and never refreshed, so Steam must already be
		/// initialized when this runs.
		/// </summary>
		public SteredennSteamUser()
		{
			userName = SteamFriends.GetPersonaName();
			steamId = SteamUser.GetSteamID();
			id = steamId.ToString();
			image = GetAvatar(steamId);
		}

		#region ILocalUser implementation

		/// <summary>
		/// Reports success at once without contacting Steam. A null callback is simply skipped.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(true);
			}
		}

		public void LoadFriends(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(true);
			}
		}

		public bool authenticated
		{
			get { return true; }
		}

		#endregion

		#region IUserProfile implementation

		public IUserProfile[] friends { get; private set; }

		public bool underage
		{
			get { return false; }
		}

		public string id { get; private set; }

		public Texture2D image { get; private set; }

		public bool isFriend { get; private set; }

		public UserState state
		{
			get { return UserState.Online; }
		}

		public string userName { get; private set; }

		#endregion

		/// <summary>
		/// Reads the medium avatar as RGBA bytes, four per pixel, into a texture of matching size.
		/// When the size lookup fails or reports a zero size, it returns null instead. A 64×64
		/// avatar needs 16,384 bytes.
		/// </summary>
		public static Texture2D GetAvatar(CSteamID steamId)
		{
			Texture2D tex = null;

			int FriendAvatar = SteamFriends.GetMediumFriendAvatar(steamId);
			uint ImageWidth;
			uint ImageHeight;
			bool success = SteamUtils.GetImageSize(FriendAvatar, out ImageWidth, out ImageHeight);

			if (success && ImageWidth > 0 && ImageHeight > 0) {
				byte[] Image = new byte[ImageWidth * ImageHeight * 4];

				success = SteamUtils.GetImageRGBA(FriendAvatar, Image, (int) (ImageWidth * ImageHeight * 4));

				// The last argument, true, creates the texture as linear with no mipmaps. The raw
				// bytes are then loaded and uploaded with Apply.
				tex = new Texture2D((int) ImageWidth, (int) ImageHeight, TextureFormat.RGBA32, false, true);
				tex.LoadRawTextureData(Image);
				tex.Apply();
			}

			return tex;
		}
	}


}
