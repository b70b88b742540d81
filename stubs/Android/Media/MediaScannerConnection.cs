// Part of the plain stand-in for the Android host (Mono.Android): Android.Media.MediaScannerConnection (scanning has nothing to do here: the gallery is a plain folder).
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
		}
	}
}
