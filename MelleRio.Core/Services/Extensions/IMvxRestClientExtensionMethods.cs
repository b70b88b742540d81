using System;
using System.Threading;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Cirrious.CrossCore;

namespace MelleRio.Core
{
	/// <summary>
	/// Extension methods for IMvxRestClient.
	/// </summary>
	public static class IMvxRestClientExtensionMethods
		{
		/// <summary>
		/// Wait for a IMvxRestClient in an asynchronous task.
		/// </summary>
		/// <param name="restClient">IMvxRestClient to wait for in this task.</param>
		/// <param name="request">Defines the HTTP REST request.</param>
		/// <param name="cancellationToken">Token to cancel the operation.</param>
		/// <returns>Task, which waits until <paramref name="restClient"/> signals.</returns>
		public static Task<string> MakeRequestForStreamAsync(this IMvxRestClient restClient, MvxRestRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			var tcs = new TaskCompletionSource<string>();

			// Bridges callback-style MakeRequest to a task; a second Set call on tcs throws.
			restClient.MakeRequest(request, (MvxStreamRestResponse response) =>
			{
				// Cancellation is checked only when a callback fires; the request is not aborted,
				// so the task stays pending until a response arrives.
				if (cancellationToken.IsCancellationRequested)
				{
					tcs.SetCanceled();
					return;
				}

				var restHelperService = Mvx.Resolve<IRestHelperService>();
				tcs.SetResult(restHelperService.ParseResponseAsString(response));
			},
			exception =>
			{
				if (cancellationToken.IsCancellationRequested)
				{
					tcs.SetCanceled();
					return;
				}

				var restHelperService = Mvx.Resolve<IRestHelperService>();
				// Unauthorized failures become UnauthorizedAccessException, discarding the
				// original exception.
				if(restHelperService.IsUnauthorizedException(exception))
				{
					tcs.SetException(new UnauthorizedAccessException());
				}
				else
				{
					tcs.SetException(exception);
				}
			});

			return tcs.Task;
		}
	}
}
