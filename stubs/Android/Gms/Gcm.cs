// Part of the plain stand-in for Google Play services GCM (Android.Gms.Gcm.GoogleCloudMessaging): a registration token per installation, stored in the app's data folder.
using System;
using System.IO;
using Android.Content;

namespace Android.Gms.Gcm
{
	public class GoogleCloudMessaging : Java.Lang.Object
	{
		public const string MessageTypeMessage = "gcm";

		static readonly object _lock = new object();

		GoogleCloudMessaging()
		{
		}

		public static GoogleCloudMessaging GetInstance(Context context)
		{
			return new GoogleCloudMessaging();
		}

		static string TokenFile
		{
			get { return Path.Combine(Android.App.ActivityThread.AppDataPath, "gcm_registration_id"); }
		}

		// The installation's registration token (made on first use; the same until Unregister).
		public string Register(params string[] senderIds)
		{
			if (senderIds == null || senderIds.Length == 0)
				throw new Java.IO.IOException("INVALID_PARAMETERS");
			lock (_lock) {
				if (!File.Exists(TokenFile)) {
					var bytes = new byte[48];
					System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
					var token = "APA91b" + Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
					Directory.CreateDirectory(Path.GetDirectoryName(TokenFile));
					File.WriteAllText(TokenFile, token);
				}
				return File.ReadAllText(TokenFile).Trim();
			}
		}

		public void Unregister()
		{
			lock (_lock) {
				if (File.Exists(TokenFile))
					File.Delete(TokenFile);
			}
		}

		public string GetMessageType(Intent intent)
		{
			if (intent == null || intent.Action != "com.google.android.c2dm.intent.RECEIVE")
				return null;
			return intent.GetStringExtra("message_type") ?? MessageTypeMessage;
		}

		public void Close()
		{
		}
	}
}
