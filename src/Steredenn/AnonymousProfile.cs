/*
 * Supplies a fixed user profile that always reports itself as authenticated, offline, not underage
 * and without friends, under the name "Anonymous" and the id "-1".
 */
namespace Fenrirex.Steredenn
{
	using System;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;

	public class AnonymousProfile : IUserProfile, ILocalUser
	{
		public AnonymousProfile()
		{
		}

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


		/// <summary>
		/// "-1" is also the userId that a new LeaderboardEntry starts with, so an entry built with
		/// the default constructor carries this same id.
		/// </summary>
		public string id
		{
			get { return "-1"; }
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
			get { return "Anonymous"; }
		}
	}
}
