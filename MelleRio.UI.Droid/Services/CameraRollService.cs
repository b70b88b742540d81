/*
 * Copies an image or video file into a SiteMonitor folder under the public Pictures or Movies
 * directory and names it by the current time. It then asks the media scanner to index the copy.
 * The result is reported through one of three callbacks: success, permission denied or other
 * failure.
 */
using System;
using System.IO;
using Android.Media;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using MelleRio.Core;
using AndroidEnvironment = Android.OS.Environment;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Saves images and clips into the gallery's public folders and has them scanned.
	/// </summary>
	public class CameraRollService : ICameraRollService
	{
		private const string AlbumName = "SiteMonitor";

		private readonly IMvxAndroidGlobals _globals;

		public CameraRollService(IMvxAndroidGlobals globals)
		{
			_globals = globals;
		}

		public void WriteImageToCameraRoll(Image image, Action onSucceeded, Action onFailed, Action onPermissionDenied)
		{
			Write(image.FileUrl, AndroidEnvironment.DirectoryPictures, "image/jpeg", onSucceeded, onFailed, onPermissionDenied);
		}

		public void WriteVideoToCameraRoll(Uri videoUrl, Action onSucceeded, Action onFailed, Action onPermissionDenied)
		{
			Write(videoUrl.LocalPath, AndroidEnvironment.DirectoryMovies, "video/mp4", onSucceeded, onFailed, onPermissionDenied);
		}

		private void Write(string sourcePath, string directoryType, string mimeType, Action onSucceeded, Action onFailed, Action onPermissionDenied)
		{
			try
			{
				// For pictures this gives the public Pictures path plus /SiteMonitor;
				// CreateDirectory does nothing if the folder already exists.
				var folder = Path.Combine(AndroidEnvironment.GetExternalStoragePublicDirectory(directoryType).AbsolutePath, AlbumName);
				Directory.CreateDirectory(folder);
				// The name is local time to the millisecond plus the source's extension, such as
				// <date>_140305_123.jpg for 14:03:05.123. File.Copy does not overwrite, so two
				// saves in the same millisecond make the second one throw and go to onFailed.
				var target = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + Path.GetExtension(sourcePath));
				File.Copy(sourcePath, target);
				// The scan makes the gallery list the new file without waiting for a later rescan.
				MediaScannerConnection.ScanFile(_globals.ApplicationContext, new[] { target }, new[] { mimeType }, null);
				onSucceeded();
			}
			catch (UnauthorizedAccessException exception)
			{
				Mvx.Error("No permission to save to the gallery: {0}", exception);
				onPermissionDenied();
			}
			catch (Exception exception)
			{
				Mvx.Error("Saving to the gallery failed: {0}", exception);
				onFailed();
			}
		}
	}
}
