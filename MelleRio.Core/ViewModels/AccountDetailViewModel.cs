/*
 * Backs the account screen. ChangePassword checks the two entered passwords locally. It then hands
 * the new password to IUserPasswordService with success and error callbacks. On success, the
 * stored login data is updated, and the in-process flag and input fields are reset through the
 * main thread for the bindings. Logout tears down the session in a fixed order and then returns to
 * the login screen.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using QuasaDex.Core.Localization;

namespace MelleRio.Core
{
    /// <summary>
    /// The user's account: change the password, log out.
    /// </summary>
    public class AccountDetailViewModel : MelleRioViewModel
    {
        private readonly IAlertService _alertService;
        private readonly IUserPasswordService _userPasswordService;
        private readonly IOnLogoutService _onLogoutService;
        private readonly ICleanupService _cleanupService;
        private readonly ILoginDataService _loginDataService;
        private readonly IDataPollingService _dataPollingService;

        /// <summary>
        /// Starting from empty strings means the Equals call in ChangePassword can only fail on
        /// null if a binding sets null. The empty check returns before that happens.
        /// </summary>
        private string _password = string.Empty;
        private string _passwordValidation = string.Empty;
        private bool _changePasswordInProcess;

        public AccountDetailViewModel(IAlertService alertService, IUserPasswordService userPasswordService, IOnLogoutService onLogoutService,
                                      ICleanupService cleanupService, ILoginDataService loginDataService, IDataPollingService dataPollingService)
        {
            _alertService = alertService;
            _userPasswordService = userPasswordService;
            _onLogoutService = onLogoutService;
            _cleanupService = cleanupService;
            _loginDataService = loginDataService;
            _dataPollingService = dataPollingService;
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        /// <summary>
        /// The repetition of the new password.
        /// </summary>
        public string PasswordValidation
        {
            get { return _passwordValidation; }
            set
            {
                _passwordValidation = value;
                RaisePropertyChanged(() => PasswordValidation);
            }
        }

        public bool ChangePasswordInProcess
        {
            get { return _changePasswordInProcess; }
            set
            {
                _changePasswordInProcess = value;
                RaisePropertyChanged(() => ChangePasswordInProcess);
            }
        }

        public IMvxCommand ChangePasswordCommand
        {
            // A new command is created on every get, so bindings that read the property twice get
            // different instances.
            get { return new MvxCommand(ChangePassword); }
        }

        public IMvxCommand LogoutCommand
        {
            get { return new MvxCommand(Logout); }
        }

        private void ChangePassword()
        {
            if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(PasswordValidation))
            {
                _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"), I18nProvider.GetString("account_change_password_empty"));
                return;
            }
            // This is an ordinal, case-sensitive comparison, so "Abc" and "abc" are rejected as a
            // mismatch.
            if (!Password.Equals(PasswordValidation))
            {
                _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"), I18nProvider.GetString("account_change_password_mismatch"));
                return;
            }

            ChangePasswordInProcess = true;
            // The value is captured now, so edits to Password while the request is running do not
            // change what gets saved on success.
            var newPassword = Password;
            _userPasswordService.ValidateAndChangeUserPassword(newPassword, () =>
            {
                // the stored login gets the new password
                _loginDataService.ResetPassword();
                // The new password replaces the stored one and is persisted with SaveAccount.
                // Later authenticated requests, such as image downloads, then use the new
                // credentials.
                _loginDataService.Password = newPassword;
                _loginDataService.SaveAccount();
                InvokeOnMainThread(() =>
                {
                    ChangePasswordInProcess = false;
                    Password = string.Empty;
                    PasswordValidation = string.Empty;
                });
                _alertService.ShowInfoAlert(I18nProvider.GetString("common_success"), I18nProvider.GetString("account_change_password_success"));
            }, exception =>
            {
                InvokeOnMainThread(() => ChangePasswordInProcess = false);
                // Server rule violations are shown one per line. For example, two broken rules
                // produce a two-line message. Any other failure gets the generic localized text.
                var validationException = exception as PasswordValidationException;
                var message = validationException != null
                    ? string.Join("\n", validationException.ValidationResults)
                    : I18nProvider.GetString("account_change_password_error");
                _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"), message);
                Mvx.Error("Error while changing the password. Exception: {0}", exception);
            });
        }

        private async void Logout()
        {
            // The logout hook runs first. Polling stops next so no new requests start. The cleanup
            // is awaited before the password is reset and the login screen is shown.
            await _onLogoutService.OnLogout();
            _dataPollingService.StopPolling();
            await _cleanupService.Cleanup();
            _loginDataService.ResetPassword();

            InvokeOnMainThread(() => ShowViewModel<LoginViewModel>());
        }
    }
}
