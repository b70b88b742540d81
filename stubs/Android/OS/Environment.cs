// Part of the plain stand-in for the Android host (Mono.Android): Android.OS.Environment (the "sdcard" folder), StatFs (real free space) and IBinder.
using System.IO;

namespace Android.OS
{
	public static class Environment
	{
		public const string DirectoryPictures = "Pictures";
		public const string DirectoryMovies = "Movies";

		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(Android.App.ActivityThread.SdCardPath); }
		}

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			return new Java.IO.File(Path.Combine(Android.App.ActivityThread.SdCardPath, type ?? ""));
		}
	}

	public class StatFs : Java.Lang.Object
	{
		const long Block = 4096;
		readonly long _available;

		public StatFs(string path)
		{
			var dir = path;
			// Falls back to the nearest existing parent, where Android's StatFs throws for a path
			// that does not exist.
			while (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
				dir = Path.GetDirectoryName(dir);
			if (string.IsNullOrEmpty(dir))
				throw new Java.Lang.IllegalArgumentException("Invalid path: " + path);
			var drive = new DriveInfo(Path.GetFullPath(dir));
			_available = drive.AvailableFreeSpace;
		}

		public long BlockSizeLong { get { return Block; } }
		public long AvailableBlocksLong { get { return _available / Block; } }
	}

	public interface IBinder
	{
	}
}
