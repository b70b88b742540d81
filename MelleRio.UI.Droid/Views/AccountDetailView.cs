/*
 * Shows the account screen. On creation it loads the AccountDetailView layout, titles the action
 * bar, gives the two password fields their hints and gives the change-password and logout buttons
 * their titles, all as localized strings from I18nProvider. The home button closes the activity.
 * For presentation it accepts requests for LoginViewModel itself and starts that activity with
 * ActivityFlags.ClearTask; other requests go to the base class.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuasaDex.Core.Localization;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	[Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	public class AccountDetailView : MelleRioActivity
	{

		/// <summary>
		/// Narrows the base ViewModel to AccountDetailViewModel; the cast throws if a view model of
		/// another type is set.
		/// </summary>
		public new AccountDetailViewModel ViewModel {
			get { return (AccountDetailViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView(Resource.Layout.AccountDetailView);

			// The title and all texts below are looked up by key, so each key must exist in the
			// localization data.
			SupportActionBar.Title = I18nProvider.GetString("info_item_account");

			// Each field is looked up and then configured at once, since the Configure methods
			// read the field just assigned.
			_passwordTextField = FindViewById<EditText>(Resource.Id.accountPasswordTextField);
			ConfigurePasswordTextField();
			_passwordValidationTextField = FindViewById<EditText>(Resource.Id.accountPasswordValidationTextField);
			ConfigurePasswordValidationTextField();
			_changePasswordButton = FindViewById<Button>(Resource.Id.accountChangePasswordButton);
			ConfigureChangePasswordButton();
			_logoutButton = FindViewById<Button>(Resource.Id.accountLogoutButton);
			ConfigureLogoutButton();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home) {
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}


		#region Account view

		private TextView _header;
		private EditText _passwordValidationTextField;
		private EditText _passwordTextField;
		private Button _changePasswordButton;
		private Button _logoutButton;

		private void ConfigurePasswordTextField()
		{
			_passwordTextField.Hint = I18nProvider.GetString ("account_change_password_placeholder");
		}

		private void ConfigurePasswordValidationTextField()
		{
			_passwordValidationTextField.Hint = I18nProvider.GetString ("account_change_password_placeholder_validation");
		}

		private void ConfigureChangePasswordButton()
		{
			_changePasswordButton.Text = I18nProvider.GetString("account_change_password_button_title");
		}

        private void ConfigureLogoutButton() {
            _logoutButton.Text = I18nProvider.GetString("account_logout_button_title");
        }

		#endregion

		#region Presentation

		public override bool CanShow(Cirrious.MvvmCross.ViewModels.MvxViewModelRequest request) {
			Type viewModelType = request.ViewModelType;

			// Claims LoginViewModel requests so that ShowImmediately below handles them; every
			// other type is decided by the base class.
			if (viewModelType == typeof(LoginViewModel)) {
				return true;
			}

			return base.CanShow (request);
		}

		public override void ShowImmediately(IMultiRegionPresenter regionPresenter, Cirrious.MvvmCross.ViewModels.MvxViewModelRequest request) {
			Type viewModelType = request.ViewModelType;

			if (viewModelType == typeof(LoginViewModel)) {
				// ClearTask removes the activities of the existing task, so the login screen
				// starts a fresh task.
				regionPresenter.CreateActivity (request, ActivityFlags.ClearTask);
			}
			else {
				base.ShowImmediately (regionPresenter, request);
			}
		}

		/// <summary>
		/// Reports every close request as handled without doing anything else here.
		/// </summary>
		public override bool CloseViewModel(Cirrious.MvvmCross.ViewModels.IMvxViewModel viewModel)
		{
			return true;
		}

		#endregion

	}
}
