/*
 * Registers with GCM on a background task, using the SenderId string resource as the sender. It
 * then passes the token, or the failure, to the base class callbacks. The base class gets the
 * other services it needs through the constructor.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Gcm;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Push notifications through GCM: the registration token goes to the server's notification settings.
	/// </summary>
	public class PushService : AbstractPlatformPushService
	{
		private readonly IMvxAndroidGlobals _globals;

		public PushService(IPushSettingsService pushSettingsService, IAlertService alertService, ILoginDataService loginDataService,
			IEventDataService eventDataService, IEventViewModelDispatcherService eventDispatcherService, IMvxAndroidGlobals globals)
			: base(pushSettingsService, alertService, loginDataService, eventDataService, eventDispatcherService)
		{
			_globals = globals;
		}

		public override void RegisterForPushNotifications()
		{
			var context = _globals.ApplicationContext;
			// Register blocks while it talks to the network, so it runs off the calling thread;
			// the base class callbacks below also run on that pool thread.
			Task.Run(() =>
			{
				try
				{
					var token = GoogleCloudMessaging.GetInstance(context).Register(context.Resources.GetString(Resource.String.SenderId));
					PlatformDidRegisterForPushNotificationsWithToken(token, true);
				}
				catch (Exception exception)
				{
					Mvx.Error("GCM registration failed: {0}", exception);
					// Every exception, not only network errors, ends here after it is logged.
					PlatformDidFailToRegisterForPushNotifications();
				}
			});
		}

		protected override void DidRegisterForPushNotifications()
		{
			Mvx.Trace("Registered for push notifications");
		}
	}
}
