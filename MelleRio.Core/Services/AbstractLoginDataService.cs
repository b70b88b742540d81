/*
 * Holds the server URL, username and password used to log in, and keeps the last saved username in
 * user preferences under a fixed key. Subclasses supply first-launch setup and migration of older
 * login data. SaveAccount writes the current Username to preferences and LastUsername reads it
 * back, so HasUsernameChangedSinceLastLogin compares the current name against the one stored by
 * the last save.
 */
using Cirrious.MvvmCross.Plugins.File;
using QuasaDex.Core.UserPreferences;
using System;

namespace MelleRio.Core
{
    public abstract class AbstractLoginDataService : ILoginDataService
    {
        protected const string LastUserNamePreferencesKey = "lastusername";
        private IUserPreferencesService _userPreferencesService;

        public virtual string ServerUrl { get; set; }

        public virtual string Username { get; set; }

        public string LastUsername
        {
            get { return _userPreferencesService.GetString(LastUserNamePreferencesKey); }
        }
        
        public virtual string Password { get; set; }

        public AbstractLoginDataService(IUserPreferencesService userPreferencesService)
        {
            _userPreferencesService = userPreferencesService;
        }

        public abstract void InitializeLoginDataForFirstLaunch();

        public abstract void MigrateLoginDataFromVersion1x();

        public virtual string GetNormalizedServerUrl(string serverUrl)
        {
            try
            {
                // A trimmed absolute URL such as one with a scheme and host name yields only the
                // host part. Text with no scheme does not parse as an absolute Uri, so it falls to
                // the catch and comes back trimmed.
                return new Uri(serverUrl.Trim()).Host;
            }
            catch (Exception)
            {
                return serverUrl.Trim();
            }
        }

        public virtual void ResetPassword()
        {
            Password = string.Empty;
        }

        public virtual bool IsValid
        {
            get 
            { 
                // All three values must be non-empty. Whitespace-only values still count as valid
                // here.
                return ServerUrl != null && ServerUrl.Length != 0 &&  
                    Username != null && Username.Length != 0 &&
                    Password != null && Password.Length != 0;
            }
        }

        public bool CanAttemptServerRequests()
        {
            // Only the server URL is needed to try a request, unlike IsValid, which also needs
            // credentials.
            return !string.IsNullOrEmpty(ServerUrl);
        }

        public virtual void SaveAccount()
        {
            // An empty username is never saved, so the previously stored name stays in place.
            if (! string.IsNullOrEmpty(Username))
            {
                _userPreferencesService.PutString(LastUserNamePreferencesKey, Username);
            }
        }

        public bool HasUsernameChangedSinceLastLogin()
        {
            // This is false on a first login when nothing is stored yet. The comparison is ordinal
            // and case-sensitive, so a name that differs only in case counts as changed.
            if (! string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(LastUsername))
            {
                if (Username.Equals(LastUsername))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
