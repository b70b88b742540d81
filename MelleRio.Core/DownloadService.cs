using System;
using System.Net;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.File;
using System.IO;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using QuasaDex.Core.Caching;
using QuasaDex.Core.Backup;

namespace MelleRio.Core
{
	/// <summary>
	/// Service for downloading files and doing cache management.
	/// </summary>
	public class DownloadService : IDownloadService
	{
		private IMvxFileStore _fileStore;
		private IRestHelperService _restHelperService;
		private ICacheService _cacheService;
		private IBackupService _backupService;
		private ILoginDataService _loginDataService;
		private IMvxRestClient _client;

		private const string _tempDirectory = "temp";

		public DownloadService(IMvxFileStore fileStore, IRestHelperService restHelperService, ICacheService cacheService, IBackupService backupService, ILoginDataService loginDataService, IMvxRestClient client)
		{
			_fileStore = fileStore;
			_restHelperService = restHelperService;
			_cacheService = cacheService;
			_backupService = backupService;
			_loginDataService = loginDataService;
			_client = client;
		}

		#region IDownloadService implementation

		public void LoadImageFileFromUrl(Uri downloadUrl, string fileName, Action<Image, Uri> onSucceeded, Action<Exception> onFailed)
		{
			var dispatcher = Mvx.Resolve<IMvxMainThreadDispatcher>();
			// The extension suffix keeps the image and video cache entries for the same URL apart.
			var cacheKey = downloadUrl.AbsoluteUri + ".jpg";

			Image cachedImage;
			// A cache hit also answers through the main thread dispatcher, so the callback thread
			// is the same on both paths.
			if (_cacheService.TryGetObject (cacheKey, out cachedImage)) {
				dispatcher.RequestMainThreadAction (() => {
					onSucceeded.Invoke(cachedImage, downloadUrl);
				});
			} else {
				LoadFileFromUrl (
					downloadUrl, 
					fileName, 
					"jpg", 
					(localUri, downloadUri) => {
					var image = new Image(localUri);
					// The entry is stored only after the file has been written, so a failed
					// download caches nothing.
					_cacheService.PutObject (cacheKey, image);
					dispatcher.RequestMainThreadAction (() => {
						onSucceeded.Invoke(image, downloadUri);
					});
				}, 
					(exception) => {
					dispatcher.RequestMainThreadAction (() => {
						onFailed.Invoke(exception);
					});
				});
			}
		}

		public void LoadVideoFileFromUrl(Uri downloadUrl, string fileName, bool useCache, Action<Video, Uri> onSucceeded, Action<Exception> onFailed)
		{
			var dispatcher = Mvx.Resolve<IMvxMainThreadDispatcher>();
			var cacheKey = downloadUrl.AbsoluteUri + ".mp4";

			Video cachedVideo;
			// When useCache is false, the cache is not read, but the new download is still stored
			// under the key.
			if (useCache && _cacheService.TryGetObject (cacheKey, out cachedVideo)) {
				dispatcher.RequestMainThreadAction (() => {
					onSucceeded.Invoke(cachedVideo, downloadUrl);
				});
			} else {
				LoadFileFromUrl (
					downloadUrl, 
					fileName, 
					"mp4", 
					(localUri, downloadUri) => {
						var video = new Video(localUri);
						_cacheService.PutObject (cacheKey, video);
						dispatcher.RequestMainThreadAction (() => {
							onSucceeded.Invoke(video, downloadUri);
						});
					}, 
					(exception) => {
						dispatcher.RequestMainThreadAction (() => {
							onFailed.Invoke(exception);
						});
				});
			}
		}

		#endregion

		#region General

		/// <summary>Loads a file from a web url into the local temp directory.</summary>
		/// <param name="downloadUrl">The web url of the file.</param>
		/// <param name="fileName">The file name of the cached file. The name of the file in the backend will be added to this.</param>
		/// <param name="fileExtension">The file extension without the leading dot e.g. "jpg".</param>
		/// <param name="onSucceeded">Success callback called on main thread. String is the local uri.</param>
		/// <param name="onFailed">Error callback called on main thread.</param>
		private void LoadFileFromUrl (Uri downloadUrl, string fileName, string fileExtension, Action<string, Uri> onSucceeded, Action<Exception> onFailed)
		{
			// Example: fileName "cam1_", URL path "/clips/abc.mp4" and extension "mp4" give
			// "cam1_abc.mp4", stored at "temp/cam1_abc.mp4".
			fileName = fileName + Path.GetFileNameWithoutExtension(downloadUrl.AbsolutePath) + "." + fileExtension;
			var filePath = _tempDirectory + "/" + fileName;
			// The file store takes the relative filePath for writing. Callers receive the native
			// path in fileUrl.
			var fileUrl = _fileStore.NativePath (filePath);
			var dir = System.IO.Path.GetDirectoryName (fileUrl);
			// Ensure directory exists
			_fileStore.EnsureFolderExists (dir);
			// A failure to set the backup attribute is only logged, and the download still runs.
			try {
				_backupService.SetSkipBackupAttribute (dir, true);
			} catch (Exception ex) {
				Mvx.Error ("Error while setting backup attribute: {0}", ex);
			}

			// Here the actual download occurs
			if (downloadUrl != null) {
				var dispatcher = Mvx.Resolve<IMvxMainThreadDispatcher> ();
				RequestAuthenticatedDownload (downloadUrl, filePath, () => {
					dispatcher.RequestMainThreadAction (() => {
						onSucceeded.Invoke (fileUrl, downloadUrl);
					});
				}, (exception) => {
					dispatcher.RequestMainThreadAction (() => {
						onFailed.Invoke (exception);
					});
				});
			}
		}

		/// <summary>
		/// Requests a HTTP GET request with authentication.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="filePath">File name.</param>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		private void RequestAuthenticatedDownload(Uri url, string filePath, Action onSucceeded, Action<Exception> onFailed)
		{
			// Credentials are read from the login data on every request, so changed login data
			// applies to the next download.
			var request = new MvxStringRestRequest(url, null, "GET", "*/*", null);
			request.Credentials = new NetworkCredential(_loginDataService.Username, _loginDataService.Password);

			_client.MakeRequest(request,
				(response) => {
					// The response stream is disposed once copied. onSucceeded runs only after the
					// whole file has been written.
					using (var stream = response.Stream) {
						CopyStreamToFile(stream, filePath);
					}
					onSucceeded();
				},
				(error) => {
					// An unauthorized error is mapped to UnauthorizedAccessException so callers
					// can match the same type the request services report.
					if (_restHelperService.IsUnauthorizedException (error)) {
						onFailed (new UnauthorizedAccessException ());
					} else {
						onFailed(error);
					}
				});
		}

		private void CopyStreamToFile (Stream streamIn, string filePathOut)
		{
			_fileStore.WriteFile (filePathOut, fileStream => {
				// The stream is copied in 4096-byte chunks. Read returning 0 marks the end of the
				// stream.
				var buffer = new byte[4096];
				int size;
				while ((size = streamIn.Read(buffer, 0, buffer.Length)) > 0)
					fileStream.Write(buffer, 0, size);
			});
		}

		#endregion
	}
}
