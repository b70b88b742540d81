/*
 * Caches the current user. The user is read lazily from local storage on first access and replaced
 * when a refresh fetches it from the network service and stores it. Reset clears the cache, so the
 * next read goes back to storage.
 */
using System;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	/// <summary>
	/// Handles user data, i.e. loads and caches them and communicates with network service and local storage.
	/// </summary>
	public class UserDataService : IUserDataService
	{
		private readonly IUserService _userService;
		private readonly ILocalStorageService _localStorageService;
		private User _user;


		#region Lifecycle

		public UserDataService(IUserService userService, ILocalStorageService localStorageService)
		{
			_userService = userService;
			_localStorageService = localStorageService;
		}

		#endregion

		#region Data sources

		public User User
		{
			get
			{
				if (_user == null)
				{
					_user = ReadUser();
				}
				return _user;
			}
		}

		#endregion

		#region Interface implementations for IUserRefreshService

		public void RefreshUser()
		{
			RefreshUser(null, null);
		}

		async public Task RefreshUser(Action<User> onSucceeded, Action<Exception> onError)
		{
			try
			{
				// Failures in the fetch, the write or the success callback reach onError and are
				// otherwise dropped. The cached user changes only after the write has succeeded.
				var user = await _userService.GetUser();

				await _localStorageService.WriteUser(user);
				_user = user;

				if (onSucceeded != null)
				{
					onSucceeded(user);
				}
			}
			catch (Exception exception)
			{
				if (onError != null)
				{
					onError(exception);
				}
			}
		}

		#endregion

		public void Reset()
		{
			_user = null;
		}

		private User ReadUser()
		{
			return _localStorageService.GetUser();
		}
	}
}
