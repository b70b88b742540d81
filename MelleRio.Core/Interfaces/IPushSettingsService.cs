/*
 * Declares storing and sending a push token with its enabled flag, and disabling push, both
 * reporting through callbacks.
 */
using System;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface IPushSettingsService
	{
		Task StoreAndDoUpdatePushToken(string pushToken, bool notificationsEnabled, Action onSucceeded, Action<Exception> onFailed);

		Task DisablePushNotifications(Action onSucceeded, Action<Exception> onFailed);
	}
}
