/*
 * Drives the login screen. Server URL, username and password are stored straight in the login data
 * service, and LoginCommand runs the login process with success and failure callbacks. On success
 * it clears old data if the username changed and saves the account. It then starts data polling,
 * warns about a deprecated version, opens the sites screen that fits the platform and registers
 * for push notifications. On failure it shows an alert chosen by exception type and clears the
 * password. Init can flag an unsupported version so that Start shows the update alert.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;

namespace MelleRio.Core
{
    public class LoginViewModel : MelleRioViewModel
    {
        #region variables

        private readonly IAlertService _alertService;
        private readonly ILoginDataService _loginDataService;
        private readonly ILoginProcessService _loginProcessService;
        private readonly IPlatformPushService _platformPushService;
	    private readonly ICleanupService _cleanupService;

        /// <summary>
        /// Set by Init before Start reads it.
        /// </summary>
        private bool _isUnsupportedAppVersion = false;

        private bool _loginInProcess = false;
        private string _hintText = string.Empty;

        #endregion

        #region ViewModel lifecycle

        public LoginViewModel(IAlertService alertService,
                              ILoginDataService loginDataService,
                              ILoginProcessService loginProcessService,
                              IPlatformPushService platformPushService,
	                          ICleanupService cleanupService)
        {
            _alertService = alertService;
            _loginDataService = loginDataService;
            _loginProcessService = loginProcessService;
            _platformPushService = platformPushService;
	        _cleanupService = cleanupService;
        }

        public void Init(bool isUnsupportedAppVersion = false)
        {
            _isUnsupportedAppVersion = isUnsupportedAppVersion;
        }

        public override void Start()
        {
            // Cleared on every start, so the stored password is never reused to sign in.
            Password = string.Empty; // no autologin

            if (PlatformService.IsUsingSideMenuForInfoViewModel)
            {
                // On platforms that use a side menu for info, the info list is opened at start as
                // a root that needs a back action.
                ShowViewModel<InfoListViewModel>(new { asRootRequiringBackAction = true, closeableSelf = true });
            }

            if (_isUnsupportedAppVersion)
            {
                ShowUnsupportedAppVersionAlert();
            }
        }

        #endregion

        #region Bindings

        public string HintText
        {
            get { return _hintText; }
            set 
            { 
                _hintText = value; 
                this.RaisePropertyChanged(() => this.HintText);
            }
        }       

        public string ServerUrl
        {
            get { return this._loginDataService.ServerUrl; }
            set 
            { 
                // The value is normalized before it is stored, so the getter returns the
                // normalized form rather than the typed text.
                this._loginDataService.ServerUrl = this._loginDataService.GetNormalizedServerUrl(value);
                this.RaisePropertyChanged(() => this.ServerUrl);
            }
        }

        public string Username
        {
            get { return this._loginDataService.Username; }
            set 
            { 
                this._loginDataService.Username = value;
                this.RaisePropertyChanged(() => this.Username);
            }
        }

        public string Password
        {
            get { return this._loginDataService.Password; }
            set 
            { 
                // The password lives only in the login data service, so clearing this property
                // clears it there.
                this._loginDataService.Password = value;
                this.RaisePropertyChanged(() => this.Password);
            }
        }


        public bool LoginInProcess
        {
            get { return this._loginInProcess; }
            set 
            { 
                this._loginInProcess = value;
                this.RaisePropertyChanged(() => this.LoginInProcess);
            }
        }

        #endregion        

        #region Login

        public IMvxCommand LoginCommand
        {
            get
            {
                return new MvxCommand(() => 
                { 
                    // Set before the process starts so the view can show progress; both callbacks
                    // reset it.
                    LoginInProcess = true;
                    _loginProcessService.DoLoginProcess(OnLoginSucceeded, OnLoginFailed);                
                });
            }
        }

        /// <summary>
        /// The cleanup is awaited before SaveAccount, polling and navigation, so the previous
        /// user's data is cleared before the new session starts.
        /// </summary>
        private async void OnLoginSucceeded(bool isProtocolOrClientVersionDeprecated = false)
        {
            // Checked before SaveAccount records the current account.
            if(_loginDataService.HasUsernameChangedSinceLastLogin())
            {
                await _cleanupService.Cleanup();
            }

            // Save account as the last successful one
            _loginDataService.SaveAccount();

            Mvx.Trace("Login succeeded");

            // Feed the service
            IDataPollingService pollingService = Mvx.Resolve<IDataPollingService>();
            // Polling starts only after a successful login.
            pollingService.StartPolling();

            if (isProtocolOrClientVersionDeprecated)
            {
                // The deprecation alert only informs the user, and navigation continues after it.
                ShowDeprecatedAppVersionAlert();
            }

            // Navigate to next screen
            if (PlatformService.IsPhone && !PlatformService.IsUsingSideMenuForInfoViewModel)
            {
                ShowViewModel<SitesCardViewModel>();
            }
            else
            {
                ShowViewModel<SitesViewModel>();
            }

            _platformPushService.RegisterForPushNotifications();

            // Reset last, after the awaited cleanup and navigation.
            LoginInProcess = false;
        }

        private void OnLoginFailed(Exception exception)
        {
            // The checks run in order and the first matching type decides the message; any other
            // exception gets the generic login error.
            if (exception as MissingNetworkConnectionException != null)
            {
                _alertService.ShowInfoAlert(QuasaDex.Core.Localization.I18nProvider.GetString("common_error"),
                                            QuasaDex.Core.Localization.I18nProvider.GetString("login_no_internet_connection"), null);
            }
            else if (exception as UnsupportedAppVersionException != null)
            {
                // The same alert that Start shows when Init flagged an unsupported version.
                ShowUnsupportedAppVersionAlert();
            }
            else if (exception as ServerUnavailableException != null)
            {
                _alertService.ShowInfoAlert(QuasaDex.Core.Localization.I18nProvider.GetString("common_error"),
                                            QuasaDex.Core.Localization.I18nProvider.GetString("login_server_unavailable"), null);
            }
            else
            {
                _alertService.ShowInfoAlert(QuasaDex.Core.Localization.I18nProvider.GetString("common_error"),
                                            QuasaDex.Core.Localization.I18nProvider.GetString("login_error"), null);
            }

            this.LoginInProcess = false;
            // The password is cleared after every failure, so the user has to type it again.
            Password = string.Empty; // clear password

            Mvx.Error("Error while logging in. Exception: {0}", exception);
        }

        private void ShowDeprecatedAppVersionAlert()
        {
            _alertService.ShowInfoAlert(QuasaDex.Core.Localization.I18nProvider.GetString("login_update_available"),
                                        QuasaDex.Core.Localization.I18nProvider.GetString("login_deprecated_app_version"),
                                        null);
        }

        private void ShowUnsupportedAppVersionAlert()
        {
            _alertService.ShowInfoAlert(QuasaDex.Core.Localization.I18nProvider.GetString("login_update_available"),
                                        QuasaDex.Core.Localization.I18nProvider.GetString("login_unsupported_app_version"),
                                        null);
        }

        #endregion
	
        #region Info

        /// <summary>
        /// The string matches the name of Init's parameter.
        /// </summary>
        public const string IsUnsupportedAppVersionKey = "isUnsupportedAppVersion";

        public IMvxCommand InfoCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (PlatformService.IsPhone)
                        ShowViewModel<InfoListViewModel>(new { closeableSelf = Convert.ToString(true) });
                    else
                        ShowViewModel<InfoViewModel>(new { closeableSelf = Convert.ToString(true) });
                });
            }
        }

        #endregion
    }
}
