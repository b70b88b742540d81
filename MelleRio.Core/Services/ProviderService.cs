/*
 * Fetches the provider record from the server and hands it to the caller's callbacks, reusing a
 * stored copy on later calls. GetProvider checks for a stored result first, then for connectivity,
 * and only then requests the data and parses its "provider" key. Every outcome is reported through
 * onSucceeded or onFailed rather than by throwing.
 */
using System;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Cirrious.CrossCore;

namespace MelleRio.Core
{
    public class ProviderService : IProviderService
    {
        private IMvxRestClient _client;
        private IRestHelperService _restHelperService;
        /// <summary>
        /// This is set only after a request and never cleared, so one instance contacts the server
        /// only until a non-null result arrives. A failure or a missing key leaves it null, and the
        /// next call retries.
        /// </summary>
        private Provider _provider { get; set; }

        public ProviderService()
        {
            // Both dependencies come from the Mvx container, so they must be registered before
            // this class is constructed.
            _client = Mvx.Resolve<IMvxRestClient>();
            _restHelperService = Mvx.Resolve<IRestHelperService>();
        }

        public async Task GetProvider(Action<Provider> onSucceeded, Action<Exception> onFailed)
        {
            if (_provider != null)
            {
                // already got the data, just pass it back
                onSucceeded(_provider);
                return;
            }

            if (await _restHelperService.IsInternetConnectionAvailableAsync())
            {
                try
                {
                    // now we make a http request to retrieve a stream and then parse the contents
                    var responseData = await _client.MakeRequestForStreamAsync(_restHelperService.CreateProviderMvxRestRequest());
                    _provider = _restHelperService.ParseResponseFromStringDataWithKey<Provider>(responseData, "provider");

                    onSucceeded(_provider);
                }
                catch (Exception e)
                {
                    onFailed(e);
                }
            }
            else
            {
                onFailed(new MissingNetworkConnectionException());
            }
        }
    }
}
