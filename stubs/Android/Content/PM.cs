// Part of the plain stand-in for the Android host (Mono.Android): Android.Content.PM (PackageManager reading AndroidManifest.xml, and the manifest enums).
using System;

namespace Android.Content.PM
{
	public class PackageManager : Java.Lang.Object
	{
		internal PackageManager()
		{
		}

		/// <summary>
		/// This stub knows only the running package and ignores the flags, so no activities or
		/// other components are filled in, unlike Android.
		/// </summary>
		public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName != Android.App.ActivityThread.PackageName)
				throw new NameNotFoundException(packageName);
			return new PackageInfo {
				PackageName = packageName,
				VersionName = Android.App.ActivityThread.VersionName,
				VersionCode = Android.App.ActivityThread.VersionCode
			};
		}

		public class NameNotFoundException : Android.Util.AndroidException
		{
			public NameNotFoundException(string name) : base(name)
			{
			}
		}
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1,
		Receivers = 2,
		Services = 4,
		Providers = 8,
		Instrumentation = 16,
		Signatures = 64,
		MetaData = 128,
		Permissions = 4096
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
		User = 2,
		Behind = 3,
		Sensor = 4,
		Nosensor = 5,
		SensorLandscape = 6,
		SensorPortrait = 7,
		ReverseLandscape = 8,
		ReversePortrait = 9,
		FullSensor = 10,
		UserLandscape = 11,
		UserPortrait = 12,
		FullUser = 13,
		Locked = 14
	}

	[Flags]
	public enum ConfigChanges
	{
		Mcc = 1,
		Mnc = 2,
		Locale = 4,
		Touchscreen = 8,
		Keyboard = 16,
		KeyboardHidden = 32,
		Navigation = 64,
		Orientation = 128,
		ScreenLayout = 256,
		UiMode = 512,
		ScreenSize = 1024,
		SmallestScreenSize = 2048,
		LayoutDirection = 8192,
		FontScale = 1073741824
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}
}
