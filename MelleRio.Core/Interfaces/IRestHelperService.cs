/*
 * Declares shared REST helpers: the protocol version string and client id, async checks for
 * internet and server reachability, and classification of exceptions as unauthorized or
 * file-not-found. It also declares factories for each MvxRestRequest the app builds and parsing of
 * MvxStreamRestResponse bodies.
 */
using System;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelleRio.Core
{
	public interface IRestHelperService
	{
		// Version of the current REST protocol
		string ProtocolVersionString { get; }
		string ClientId { get; }

		Task<bool> IsInternetConnectionAvailableAsync ();

		Task<bool> IsServerReachableAsync();

		bool IsUnauthorizedException (Exception exception);

		bool IsFileNotFoundException (Exception exception);

		MvxRestRequest CreateLoginMvxRestRequest ();

		MvxRestRequest CreateUserMvxRestRequest ();

		/// <summary>
		/// Events are requested one page at a time, and the caller chooses pageNumber and pageSize.
		/// </summary>
		MvxRestRequest CreateEventsMvxRestRequest (int pageNumber, int pageSize);

		MvxRestRequest CreateSitesMvxRestRequest ();

		MvxRestRequest CreateArmSiteMvxRestRequest (string siteId, bool armed);

		MvxRestRequest CreateCamerasMvxRestRequest (string siteId);

		MvxRestRequest CreateCameraImageUrlMvxRestRequest (string videoInputId);

		/// <summary>
		/// Unlike the video-input variant, the local image URL request is built from an IP address.
		/// </summary>
		MvxRestRequest CreateLocalCameraImageUrlMvxRestRequest (string ipAddress);

		MvxRestRequest CreatePasswordValidationMvxRestRequest (string password);

		MvxRestRequest CreateChangePasswordMvxRestRequest (string password);

		MvxRestRequest CreateProviderMvxRestRequest ();

		MvxRestRequest CreateUpdateSiteLocationMvxRestRequest(string siteId, double latitude, double longitude);

		MvxRestRequest CreateUpdatePushSettingsMvxRestRequest ();

		string ParseResponseAsString(MvxStreamRestResponse response);

		/// <summary>
		/// Both parse helpers take a key and return a T. One reads from a response stream and the
		/// other from an already-read string.
		/// </summary>
		T ParseResponseFromResponseDataWithKey<T> (MvxStreamRestResponse response, string key);

		T ParseResponseFromStringDataWithKey<T> (string response, string key);
	}
}
