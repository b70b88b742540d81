/*
 * Handles incoming GCM intents on the IntentService's worker thread and ignores any that are not
 * plain messages. If the state monitor reports the app in the foreground, the message and alarm id
 * go to the push service on the main thread. Otherwise they become a notification whose tap opens
 * SitesView with the alarm id attached. GetDeepLinkAlarmIdFromIntent reads that id back.
 */
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Support.V4.App;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using MelleRio.Core;
using MelleRio.UI.Droid;
using QuasaDex.Core.Localization;
using QuasaDex.UI.Droid;

namespace com.ixdalin.garnovo.sitemonitor
{
	/// <summary>
	/// Receives the push alarms: in the foreground an alert offers to show the alarm's event, otherwise a notification opens it.
	/// </summary>
	[Service]
	[IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "com.ixdalin.garnovo.sitemonitor" })]
	public class GcmIntentService : IntentService
	{
		private const string MessageExtraKey = "message";
		// The same key names the extra on the incoming GCM intent and on the notification's open
		// intent.
		private const string AlarmIdExtraKey = "alarmId";
		// A fixed id, so each new notification replaces the previous one instead of adding
		// another.
		private const int NotificationId = 1;

		protected override void OnHandleIntent(Intent intent)
		{
			if (GoogleCloudMessaging.GetInstance(this).GetMessageType(intent) != GoogleCloudMessaging.MessageTypeMessage)
			{
				return;
			}

			var message = intent.GetStringExtra(MessageExtraKey);
			var alarmId = intent.GetStringExtra(AlarmIdExtraKey);
			IAndroidApplicationStateMonitor stateMonitor;
			// If no state monitor is registered, TryResolve fails and the alarm becomes a
			// notification.
			if (Mvx.TryResolve(out stateMonitor) && stateMonitor.ApplicationState == AndroidApplicationState.Foreground)
			{
				// The alert is UI work, so it is posted from the worker thread to the main thread.
				Mvx.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
				{
					var pushService = Mvx.Resolve<IPlatformPushService>();
					if (alarmId != null)
					{
						pushService.SetDeepLinkInformationWithAlarmId(alarmId);
					}
					pushService.ShowIncomingAlert(message);
				});
			}
			else
			{
				ShowNotification(message, alarmId);
			}
		}

		private void ShowNotification(string message, string alarmId)
		{
			var openIntent = new Intent(this, typeof(SitesView));
			// ClearTop with SingleTop reuses a running SitesView and delivers the intent to it
			// instead of stacking a new one.
			openIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
			openIntent.PutExtra(AlarmIdExtraKey, alarmId);
			// Request code 0 with UpdateCurrent makes a later notification overwrite the pending
			// intent's extras, so a tap carries the latest alarm id.
			var notification = new NotificationCompat.Builder(this)
				.SetSmallIcon(Resource.Drawable.ic_drawer)
				.SetContentTitle(I18nProvider.GetString("event_alert_title"))
				.SetContentText(message)
				.SetAutoCancel(true)
				.SetContentIntent(PendingIntent.GetActivity(this, 0, openIntent, PendingIntentFlags.UpdateCurrent))
				.Build();
			var notificationManager = (NotificationManager)GetSystemService(NotificationService);
			notificationManager.Notify(NotificationId, notification);
		}

		/// <summary>
		/// The alarm id of a notification's intent, null for other intents.
		/// </summary>
		public static string GetDeepLinkAlarmIdFromIntent(Intent intent)
		{
			return intent != null ? intent.GetStringExtra(AlarmIdExtraKey) : null;
		}
	}
}
