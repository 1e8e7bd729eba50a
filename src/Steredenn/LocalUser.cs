/*
 * Supplies a fixed offline user profile named after the operating-system account. It reports
 * itself as always authenticated, with no friends, no image and the id "local".
 */
namespace Fenrirex.Steredenn
{
	using System;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;

	public class LocalUser : IUserProfile, ILocalUser
	{
		public LocalUser()
		{
		}

		#region ILocalUser implementation
		public void Authenticate(Action<bool> callback)
		{
			throw new NotImplementedException();
		}

		public void LoadFriends(Action<bool> callback)
		{
			throw new NotImplementedException();
		}

		public bool authenticated
		{
			get { return true; }
		}

		public IUserProfile[] friends
		{
			get { return new IUserProfile[0]; }
		}

		public bool underage
		{
			get { return false; }
		}
		#endregion

		#region IUserProfile implementation

		public string id
		{
			get { return "local"; }
		}

		public Texture2D image
		{
			get { return null; }
		}

		public bool isFriend
		{
			get { return false; }
		}

		public UserState state
		{
			get { return UserState.Offline; }
		}

		public string userName
		{
			// The name comes from Environment.UserName, so it changes with whoever is logged into
			// the machine.
			get { return Environment.UserName; }
		}

		#endregion
	}
}
