/*
 * Declares push registration with the platform's success or failure reply, incoming alert display,
 * and deep-link data held as a string dictionary. That data can be set from an alarm id, and the
 * interface has a check and a show call for event details.
 */
using System.Collections.Generic;

namespace MelleRio.Core
{
	public interface IPlatformPushService
	{
		IDictionary<string, string> CurrentDeepLinkInformation { get; set; }

		void RegisterForPushNotifications ();

		void PlatformDidRegisterForPushNotificationsWithToken (string pushToken, bool notificationsEnabled);

		void PlatformDidFailToRegisterForPushNotifications ();

		void ShowIncomingAlert (string message);

		void SetDeepLinkInformationWithAlarmId (string alarmId);

		bool CanShowEventDetailsFromDeepLink ();

		void ShowEventDetailsFromDeepLink ();
	}
}
