/*
 * Runs sign-in for a single offline user. Sign-in succeeds at once, name lookups come back empty,
 * and the UI requests finish straight away or do nothing.
 */
namespace Fenrirex.Steredenn
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;

	public class UserServiceLocal : UserService
	{
		private ILocalUser userSocial;

		/// <summary>
		/// The user is created before base.Initialize subscribes the save handlers, so User is set
		/// before any sign-in can fire.
		/// </summary>
		public override void Initialize()
		{
			userSocial = new LocalUser();

			base.Initialize();
		}

		/// <summary>
		/// Raises sign-in at once whatever force is. Through the base handlers, this starts the
		/// analytics session and loads the save.
		/// </summary>
		public override void RequestSignIn(bool force)
		{
			RaiseUserSignIn();
		}

		/// <summary>
		/// The callback always gets an empty dictionary, so no id is ever resolved to a name.
		/// </summary>
		public override void IdsToNames(string[] users, Action<Dictionary<string, string>> callback)
		{
			if (callback != null)
			{
				callback(new Dictionary<string,string>());
			}
		}

		public override void ShowPlayerCard(object userId)
		{
		}

		public override void ShowUserSelection(Action callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		public override void SetPresence(string presence, Action callback = null)
		{
			if (callback != null)
			{
				callback();
			}
		}

		public override ILocalUser User 
		{ 
			get
			{
				return userSocial;	
			}
		}

		public override bool DisplayUser
		{
			get { return false; }
		}
	}
}
