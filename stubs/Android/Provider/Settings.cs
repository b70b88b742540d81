// Part of the plain stand-in for the Android host (Mono.Android): Android.Provider.Settings.Secure (a stable ANDROID_ID per data folder).
using System;
using System.IO;
using Android.Content;

namespace Android.Provider
{
	public sealed class Settings : Java.Lang.Object
	{
		Settings()
		{
		}

		public sealed class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";

			Secure()
			{
			}

			public static string GetString(ContentResolver resolver, string name)
			{
				// Only android_id is known here; any other name gives null, where Android returns
				// the stored secure setting.
				if (name != AndroidId)
					return null;
				var file = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Android.App.ActivityThread.AppDataPath)), "android_id");
				lock (typeof(Secure)) {
					if (!File.Exists(file)) {
						var bytes = new byte[8];
						System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
						File.WriteAllText(file, BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant());
					}
					return File.ReadAllText(file).Trim();
				}
			}
		}
	}
}
