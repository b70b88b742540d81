/*
 * Declares platform alerts: an info alert with an optional dismiss callback, and a two-button
 * confirmation that reports confirm or decline.
 */
using System;

namespace MelleRio.Core
{
	public interface IAlertService
	{
		void ShowInfoAlert(string title, string message, Action onDismiss = null);

		void ShowConfirmationAlert(string title, string message, string buttonTextConfirm, string buttonTextDecline,
			Action onConfirm, Action onDecline);
	}
}
