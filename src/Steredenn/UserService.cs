/*
 * Provides the shared base for user sign-in services. It exposes sign-in, sign-out, info, error
 * and reconnect events that subclasses fire through protected Raise methods. Initialize ties
 * sign-in to starting an analytics session and loading the save, and ties sign-out to closing it.
 * Subclasses add the platform-specific lookups and the current user.
 */
namespace Fenrirex.Steredenn
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;

	public abstract class UserService
	{
		#region Events

		public event Action OnUserSignIn;
		public event Action OnUserSignOut;
		public event Action OnUserInfoChanged;
		public event Action OnError;
		public event Action<bool> OnUserReconnect;

		#endregion

		#region Lifecycle

		/// <summary>
		/// Subclasses must call this, or signing in will never load the save. Calling it twice
		/// subscribes the handlers twice.
		/// </summary>
		public virtual void Initialize()
		{
			OnUserSignIn += LoadSaveOnUserSignIn;
			OnUserSignOut += CloseSaveOnUserSignOut;	   
		}

		public virtual void Shutdown()
		{	   
		}

		#endregion

		#region Save handling

		/// <summary>
		/// IsReady is set before LoadSave is called, so the loader already counts as ready when it
		/// starts.
		/// </summary>
		void LoadSaveOnUserSignIn()
		{
			GameServices.AnalyticsService.SessionStarted(GameServices.SessionId, Fenrirex.Steredenn.VersionChecker.CURRENT_VERSION);
			GameSaveHandler.IsReady = true;
			GameSaveHandler.LoadSave();
		}

		void CloseSaveOnUserSignOut()
		{
			GameSaveHandler.CloseSave();
		}

		#endregion

		#region Utilities

		/// <summary>
		/// Each Raise method checks for subscribers first, so firing with none attached does
		/// nothing.
		/// </summary>
		protected virtual void RaiseUserSignIn()
		{
			if (OnUserSignIn != null)
			{
				OnUserSignIn.Invoke();
			}
		}

		protected virtual void RaiseUserSignOut()
		{
			if (OnUserSignOut != null)
			{
				OnUserSignOut.Invoke();
			}
		}

		protected virtual void RaiseUserInfoChanged()
		{
			if (OnUserInfoChanged != null)
			{
				OnUserInfoChanged.Invoke();
			}
		}

		protected virtual void RaiseError()
		{
			if (OnError != null)
			{
				OnError.Invoke();
			}
		}

		protected virtual void RaiseUserReconnect(bool success)
		{
			OnUserReconnect.Raise(success);
		}

		#endregion

		#region Public methods

		public abstract void RequestSignIn(bool force);

		public abstract void IdsToNames(string[] users, Action<Dictionary<string, string>> callback);

		public abstract void ShowPlayerCard(object userId);

		public abstract void ShowUserSelection(Action callback);

		public abstract void SetPresence(string presence, Action callback = null);

		#endregion

		#region Properties

		public abstract bool DisplayUser { get; }

		public abstract ILocalUser User { get; }

		#endregion

	}
}
