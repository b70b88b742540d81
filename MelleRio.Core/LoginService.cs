using System;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Cirrious.CrossCore;

namespace MelleRio.Core
{
	/// <summary>
	/// Login service.
	/// </summary>
	public class LoginService : ILoginService
	{
		private const string VersionUnsupported = "UNSUPPORTED";
		private const string VersionDeprecated = "DEPRECATED";
		private const string VersionSupported = "SUPPORTED";

		private IMvxRestClient _client;
		private IRestHelperService _restHelperService;
		private ILoginDataService _loginDataService;

		/// <summary>Initializes a new instance of the <see cref="MelleRio.Core.LoginService"/> class.</summary>
		/// <param name="client"></param>
		/// <param name="restHelperService"></param>
		/// <param name="loginDataService"></param>
		public LoginService(IMvxRestClient client, IRestHelperService restHelperService, ILoginDataService loginDataService)
		{
			_client = client;
			_restHelperService = restHelperService;
			_loginDataService = loginDataService;
		}

		/// <summary>
		/// Performs a simple login to determine if the app version is supported and the login data is correct.
		/// The app version is determined in the IRestHelperService by ProtocolVersion set in the calling Android/iOS/etc. project.
		/// </summary>
		/// <param name="onSucceeded">On succeeded with bool indicating if a new version of the app has been announced on the server. False means that the connection to the server is working.</param>
		/// <param name="onFailed">On failed e.g. if the login data is wrong or the app version isn't supported anymore.</param>
		public async Task DoLogin(Action<bool> onSucceeded, Action<Exception> onFailed)
		{
			// Invalid login data fails as unauthorized without touching the network.
			if (!_loginDataService.IsValid) {
				onFailed(new UnauthorizedAccessException());
				return;
			}

			// The internet is checked before the server, so a dead connection gives
			// MissingNetworkConnectionException and an unreachable server gives
			// ServerUnavailableException.
			bool reachable = await _restHelperService.IsInternetConnectionAvailableAsync();
			if (!reachable) {
				onFailed(new MissingNetworkConnectionException());
				return;
			}
			if (await _restHelperService.IsServerReachableAsync()) {

				try {
					var request = _restHelperService.CreateLoginMvxRestRequest();
					var loginResponse = await _client.MakeRequestForStreamAsync(request);
					// The body is compared as an exact, case-sensitive string.
					if (loginResponse == VersionUnsupported) {
						onFailed(new UnsupportedAppVersionException(_restHelperService.ProtocolVersionString, _restHelperService.ClientId));
					} else if (loginResponse == VersionDeprecated) {
						// True means the login works but a newer app version has been announced.
						onSucceeded(true);
					} else if (loginResponse == VersionSupported) {
						onSucceeded(false);
					} else {
						// Handle unknown response as valid as we successfully got a result.	
						Mvx.Trace("Unknown response in login call: " + loginResponse);
						// Any other body still means the server answered, so it is treated as
						// supported.
						onSucceeded(false);
					}

				} catch (UnauthorizedAccessException e) {
					// Only unauthorized errors pass through unchanged. Every other exception
					// becomes ServerUnavailableException, including one thrown by onSucceeded
					// inside the try.
					onFailed(e);
				} catch (Exception) {
					// Handle other exceptions as unavailable server.
					onFailed(new ServerUnavailableException());
				}

			} else {
				onFailed(new ServerUnavailableException());
			}
		}
	}
}
