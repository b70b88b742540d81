/*
 * Shows info and confirmation alerts as non-cancelable AlertDialogs on whatever activity MvvmCross
 * reports as top at the moment of the call. Button taps run the callbacks that were passed in.
 */
using System;
using Android.App;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Views;
using MelleRio.Core;
using QuasaDex.Core.Localization;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Alerts as dialogs over the top activity.
	/// </summary>
	public class AlertService : AbstractAlertService
	{
		private Activity TopActivity
		{
			get { return Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity; }
		}

		public override void ShowInfoAlertOnMainThread(string title, string message, Action onDismiss = null)
		{
			// SetCancelable(false) stops back presses and outside taps from closing the dialog, so
			// onDismiss runs only from the OK button, and only if it is non-null.
			new AlertDialog.Builder(TopActivity)
				.SetTitle(title)
				.SetMessage(message)
				.SetCancelable(false)
				.SetPositiveButton(I18nProvider.GetString("common_ok"), (sender, args) =>
				{
					if (onDismiss != null)
					{
						onDismiss();
					}
				})
				.Show();
		}

		public override void ShowConfirmationAlertOnMainThread(string title, string message, string buttonTextConfirm, string buttonTextDecline, Action onConfirm, Action onDecline)
		{
			// onConfirm and onDecline are called without a null check, so callers must pass both.
			new AlertDialog.Builder(TopActivity)
				.SetTitle(title)
				.SetMessage(message)
				.SetCancelable(false)
				.SetPositiveButton(buttonTextConfirm, (sender, args) => onConfirm())
				.SetNegativeButton(buttonTextDecline, (sender, args) => onDecline())
				.Show();
		}
	}
}
