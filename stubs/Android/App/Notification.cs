// Part of the plain stand-in for the Android host (Mono.Android): Android.App Notification/NotificationManager (posted notifications listed for the host) and PendingIntent.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
	[Flags]
	public enum NotificationFlags
	{
		ShowLights = 1,
		OngoingEvent = 2,
		Insistent = 4,
		OnlyAlertOnce = 8,
		AutoCancel = 16,
		NoClear = 32,
		ForegroundService = 64
	}

	public class Notification : Java.Lang.Object
	{
		public PendingIntent ContentIntent { get; set; }
		public NotificationFlags Flags { get; set; }
		public int Icon { get; set; }
		public long When { get; set; }

		// Host: what it shows, and under which id/tag it was posted.
		public string ContentTitle { get; internal set; }
		public string ContentText { get; internal set; }
		public int Id { get; internal set; }
		public string Tag { get; internal set; }
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly NotificationManager Instance = new NotificationManager();

		NotificationManager()
		{
		}

		public void Notify(int id, Notification notification)
		{
			Notify(null, id, notification);
		}

		public void Notify(string tag, int id, Notification notification)
		{
			notification.Id = id;
			notification.Tag = tag;
			ActivityThread.PostNotification(notification);
		}

		public void Cancel(int id)
		{
			Cancel(null, id);
		}

		public void Cancel(string tag, int id)
		{
			ActivityThread.CancelNotification(tag, id);
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		Immutable = 67108864,
		UpdateCurrent = 134217728,
		CancelCurrent = 268435456,
		NoCreate = 536870912,
		OneShot = 1073741824
	}

	public sealed class PendingIntent : Java.Lang.Object
	{
		readonly Context _context;

		PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			_context = context;
			RequestCode = requestCode;
			Intent = new Intent(intent);
			Flags = flags;
		}

		/// <summary>
		/// The flags are only stored in this stub, so NoCreate still creates one, unlike Android,
		/// which returns null when no matching PendingIntent exists.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(context, requestCode, intent, flags);
		}

		// Host: what it will start.
		public Intent Intent { get; private set; }
		public int RequestCode { get; private set; }
		public PendingIntentFlags Flags { get; private set; }

		public void Send()
		{
			var intent = new Intent(Intent);
			intent.AddFlags(ActivityFlags.NewTask);
			ActivityThread.StartActivityFrom(_context.ApplicationContext ?? _context, intent);
		}

		/// <summary>
		/// Empty in this stub, unlike Android, where a cancelled PendingIntent can no longer be
		/// sent.
		/// </summary>
		public void Cancel()
		{
		}
	}
}
