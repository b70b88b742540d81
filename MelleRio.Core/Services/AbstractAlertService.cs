/*
 * Marshals alert requests onto the UI thread. Each public Show method resolves the MvvmCross
 * main-thread dispatcher and queues a call to the matching abstract OnMainThread method, which a
 * platform subclass implements to draw the dialog. Callers can therefore use it from any thread.
 * The dialog appears after the public method has returned.
 */
using System;

using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;

namespace MelleRio.Core
{
    public abstract class AbstractAlertService : IAlertService
    {
        protected AbstractAlertService()
        {
        }

        public void ShowInfoAlert(string title, string message, Action onDismiss = null)
        {
			// The dispatcher is resolved on every call rather than in the constructor, so it only
			// has to be registered by the time an alert is shown.
			var mainThreadDispatcher = Mvx.Resolve<IMvxMainThreadDispatcher>();
			mainThreadDispatcher.RequestMainThreadAction(() => {
				ShowInfoAlertOnMainThread(title, message, onDismiss);
			});
        }

        public abstract void ShowInfoAlertOnMainThread(string title, string message, Action onDismiss = null);

        public void ShowConfirmationAlert(string title, string message, string buttonTextConfirm, string buttonTextDecline, Action onConfirm, Action onDecline)
        {
			var mainThreadDispatcher = Mvx.Resolve<IMvxMainThreadDispatcher>();
			mainThreadDispatcher.RequestMainThreadAction(() => {
				ShowConfirmationAlertOnMainThread(title, message, buttonTextConfirm, buttonTextDecline, onConfirm, onDecline);
			});
        }

        public abstract void ShowConfirmationAlertOnMainThread(string title, string message, string buttonTextConfirm, string buttonTextDecline, Action onConfirm, Action onDecline);
    }
}
