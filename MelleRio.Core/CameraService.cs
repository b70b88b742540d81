using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Newtonsoft.Json;
using Cirrious.CrossCore;
using QuasaDex.Core.Caching;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.CrossCore.Core;
using QuasaDex.Core.Backup;

namespace MelleRio.Core
{
	/// <summary>
	/// Service for getting video data about the cameras of a site e.g. image download url, video name
	/// </summary>
	public class CameraService : ICameraService
	{
		private IMvxRestClient _client;
		private IRestHelperService _restHelperService;

		public CameraService (IMvxRestClient client, IRestHelperService restHelperService)
		{
			_client = client;
			_restHelperService = restHelperService;
		}

		/// <summary>Gets a list of cameras of a site.</summary>
		/// <param name="siteId">The id of the site in question.</param>
		/// <returns>A list of Camera objects.</returns>
		/// <exception cref="MissingNetworkConnectionException">If there's no network connection.</exception>
		/// <exception cref="ServerUnavailableException">If the server was not reachable e.g. timeout occurred.</exception>
		/// <exception cref="UnauthorizedAccessException">If the server rejected the login credentials.</exception>
		/// <exception cref="UnsupportedAppVersionException">If the app is too old to be supported anymore. The login response from the app is used to check this.</exception>
		public async Task<IList<Camera>> GetCameras(string siteId)
		{
			// Reachability is checked before any request, and a failure is thrown rather than
			// reported through a callback.
			if (!await _restHelperService.IsServerReachableAsync())
				throw new MissingNetworkConnectionException();

			// Make web request.
			var request = _restHelperService.CreateCamerasMvxRestRequest(siteId);
			var response = await _client.MakeRequestForStreamAsync(request);

			// Deserialize response.
			return _restHelperService.ParseResponseFromStringDataWithKey<List<Camera>>(response, "videoInput");
		}

		/// <summary>
		/// Gets the camera image URL.
		/// </summary>
		/// <param name="videoInputId">Video input identifier.</param>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		public async Task GetCameraImageUrl(string videoInputId, Action<Uri> onSucceeded, Action<Exception> onFailed)
		{
			// Unlike GetCameras, this method reports every failure through onFailed and never
			// throws. The reachability check sits outside the try, so onFailed is called directly.
			if(!await _restHelperService.IsServerReachableAsync()) {
				onFailed.Invoke(new MissingNetworkConnectionException());
				return;
			}

			try {
				var request = _restHelperService.CreateCameraImageUrlMvxRestRequest(videoInputId);
				var requestResponse = await _client.MakeRequestForStreamAsync(request);

				// The response body is the image URL itself. Malformed or relative text makes new
				// Uri throw, and that error goes to onFailed. An exception thrown by onSucceeded
				// also lands in onFailed.
				onSucceeded.Invoke(new Uri(requestResponse));
			} catch(Exception ex) {
				onFailed.Invoke(ex);
			}
		}
	}
}
