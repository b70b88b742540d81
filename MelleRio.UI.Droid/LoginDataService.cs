/*
 * Keeps login credentials in one Android account of a fixed type. The constructor fills the server
 * URL, password and user name from the first such account, or uses empty strings when there is
 * none. Saving adds the account and stores the server URL as user data, and resetting the password
 * removes the account. Migration copies only the server URL from the old preferences key. Both
 * overrides call the base class before touching the account.
 */
using System;
using Android.Accounts;
using Android.OS;
using MelleRio.Core;
using Cirrious.CrossCore.Droid;
using QuasaDex.Core.UserPreferences;


namespace MelleRio.UI.Droid
{
	public class LoginDataService : AbstractLoginDataService
	{
		/// <summary>
		/// GetAccount only considers accounts of this type.
		/// </summary>
		private const string AccountType = "com.ixdalin.cbs.sitemonitor.account";
		/// <summary>
		/// Serves both as the old preferences key and as the user-data key under which the account
		/// stores the server URL.
		/// </summary>
		private const string ServerUrlPreferenceKey = "cbs_ipAddress";

		private readonly IUserPreferencesService _userPreferencesService;
		private readonly IMvxAndroidGlobals _globals;

		public LoginDataService(IUserPreferencesService userPreferencesService, IMvxAndroidGlobals globals)
			: base (userPreferencesService)
		{
			_userPreferencesService = userPreferencesService;
			_globals = globals;

			// The properties are set only here, so later changes to the stored account are not
			// picked up by this instance.
			ServerUrl = GetServerAssociatedWithUser();
			Password = GetUserPassword();
			Username = GetUserName();
		}

		/// <summary>
		/// Fetched again from the application context on every access rather than stored in a
		/// field.
		/// </summary>
		private AccountManager AccountManager
		{ 
			get
			{
				return AccountManager.Get(_globals.ApplicationContext);
			}
		}

		#region overridden members of AbstractLoginDataService

		public override string ServerUrl { get; set; }

		public override string Username { get; set; }

		public override string Password { get; set; }

		public override void SaveAccount()
		{
			base.SaveAccount();
			// AddAccount does nothing when an account of this type already exists, so only a save
			// with no account present writes the current properties.
			AddAccount(Username, Password, ServerUrl);
		}

		public override void ResetPassword()
		{
			base.ResetPassword();
			// Removing the account lets a later SaveAccount create a new one with the current
			// values.
			DeleteAccount();
		}

		#endregion

		#region implemented abstract members of AbstractLoginDataService

		public override void InitializeLoginDataForFirstLaunch()
		{
			// nothing to do here at the moment
		}

		public override void MigrateLoginDataFromVersion1x()
		{
			var serverFromPreferences = _userPreferencesService.GetString(ServerUrlPreferenceKey);
			if (!string.IsNullOrEmpty(serverFromPreferences))
			{
				// since params like username and password are not directly stored in a SharedPreferences file,
				// it is sufficient to copy the server url here
				ServerUrl = serverFromPreferences;
			}
		}

		#endregion

		/// <summary>
		/// Gets the account.
		/// </summary>
		/// <returns>The account.</returns>
		private Account GetAccount()
		{
			// Only the first account of the type is used, and a null or empty result means there
			// is no account.
			Account[] accounts = AccountManager.GetAccountsByType(AccountType);
			if (accounts != null && accounts.Length > 0)
			{
				return accounts[0];
			} else {
				return null;
			}
		}

		/// <summary>
		/// Adds the account.
		/// </summary>
		private void AddAccount(string username, string password, string serverUrl)
		{
			if (GetAccount() != null)
			{
				Console.WriteLine("Account already exists, won't add new account");
				return;
			}

			Bundle userData = new Bundle();
			userData.PutString(ServerUrlPreferenceKey, serverUrl);

			Account account = new Account(username, AccountType);
			// AddAccountExplicitly reports failure by returning false, and here the result is only
			// logged.
			if (AccountManager.AddAccountExplicitly(account, password, userData))
			{
				Console.WriteLine("Account added successfully");
			} else {
				Console.WriteLine("Adding account failed");
			}
		}

		private void DeleteAccount()
		{
			var account = GetAccount();
			if (account != null)
			{
				// No callback or handler is passed, so the removal is started but not awaited.
				AccountManager.RemoveAccount(account, null, null);
			}
		}

		private string GetUserName()
		{
			var account = GetAccount();
			var username = string.Empty;
			if (account != null)
			{
				username = account.Name;
			}
			return username;
		}

		/// <summary>
		/// Gets the user password.
		/// </summary>
		/// <returns>The user password.</returns>
		private string GetUserPassword()
		{
			var account = GetAccount();
			var password = string.Empty;
			if (account != null)
			{
				password = AccountManager.GetPassword(account);
			}
			return password;
		}

		private string GetServerAssociatedWithUser()
		{
			var account = GetAccount();
			var server = string.Empty;
			if (account != null)
			{
				// Reads the URL that AddAccount stored under ServerUrlPreferenceKey.
				server = AccountManager.GetUserData(account, ServerUrlPreferenceKey);
			}
			return server;
		}
	}


}
