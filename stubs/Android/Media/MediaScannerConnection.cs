// Part of the plain stand-in for the Android host (Mono.Android): Android.Media.MediaScannerConnection; scanned files are recorded as added to the gallery.
using System.IO;
using Android.App;
using Android.Content;

namespace Android.Media
{
	public class MediaScannerConnection : Java.Lang.Object
	{
		public interface IOnScanCompletedListener
		{
			void OnScanCompleted(string path, Android.Net.Uri uri);
		}

		public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
		{
			for (var i = 0; i < paths.Length; i++) {
				var path = paths[i];
				var mime = mimeTypes != null && i < mimeTypes.Length ? mimeTypes[i] : null;
				ActivityThread.RecordScannedFile(path, mime);
				if (callback != null) {
					var uri = File.Exists(path) ? Android.Net.Uri.Parse("content://media/external/file/" + (i + 1)) : null;
					ActivityThread.Post(() => callback.OnScanCompleted(path, uri));
				}
			}
		}
	}
}
