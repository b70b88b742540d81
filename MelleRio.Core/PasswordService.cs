/*
 * Each method first checks whether the server is reachable and reports a missing connection
 * through onFailed instead of throwing. It then builds a request with the helper and sends it
 * through the rest client. Any exception goes to onFailed, so the returned task does not fault.
 */
using System;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.Network.Rest;

namespace MelleRio.Core
{
	/// <summary>
	/// Service for password validation and changing.
	/// </summary>
	public class PasswordService : IPasswordService
	{
		private IMvxRestClient _client;
		private IRestHelperService _restHelperService;

		public PasswordService(IMvxRestClient client, IRestHelperService restHelperService)
		{
			_client = client;
			_restHelperService = restHelperService;
		}

		/// <summary>
		/// Validates the password.
		/// </summary>
		/// <param name="password">Password.</param>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		public async Task ValidatePassword(string password, Action<PasswordValidationResult> onSucceeded, Action<Exception> onFailed)
		{
			// The request is never built when the server is unreachable.
			if(!await _restHelperService.IsServerReachableAsync()) {
				onFailed.Invoke(new MissingNetworkConnectionException());
				return;
			}

			try {
				var request = _restHelperService.CreatePasswordValidationMvxRestRequest(password);
				var requestResponse = await _client.MakeRequestForStreamAsync(request);
				// Parse errors land in the catch below.
				PasswordValidationResult result = _restHelperService.ParseResponseFromStringDataWithKey<PasswordValidationResult>(requestResponse, "passwordValidationResult");

				// Because this call sits inside the try, an exception thrown by onSucceeded is
				// also passed to onFailed.
				onSucceeded(result);

			} catch(Exception ex) {
				onFailed.Invoke(ex);
			}
		}

		/// <summary>
		/// Changes the password.
		/// </summary>
		/// <param name="password">Password.</param>
		/// <param name="onSucceeded">On succeeded.</param>
		/// <param name="onFailed">On failed.</param>
		public async Task ChangePassword(string password, Action onSucceeded, Action<Exception> onFailed)
		{
			// Check for server connection.
			if (!await _restHelperService.IsServerReachableAsync()) {
				onFailed.Invoke(new MissingNetworkConnectionException());
				return;
			}
			try {
				var request = _restHelperService.CreateChangePasswordMvxRestRequest(password);
				// The response body is ignored, so finishing without an exception counts as
				// success.
				await _client.MakeRequestForStreamAsync(request);

				onSucceeded.Invoke();
			}
			catch(Exception ex) {
				onFailed.Invoke(ex);
			}
		}
	}
}
