/*
 * Arms or disarms one site by sending a PUT to the server, and reports the outcome through
 * callbacks instead of a return value or an exception.
 */
using System;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.Network.Rest;

namespace MelleRio.Core
{
    public class SiteArmingService : ISiteArmingService
    {
        private IMvxRestClient _client;
        private IRestHelperService _restHelperService;

        public SiteArmingService(IMvxRestClient client, IRestHelperService restHelperService)
        {
            _client = client;
            _restHelperService = restHelperService;
        }

        public async Task SetSiteArmed(string siteId, bool armed, Action onSucceeded, Action<Exception> onFailed)
        {
            // Only server reachability is checked, and an unreachable server is reported as
            // MissingNetworkConnectionException.
            if (await _restHelperService.IsServerReachableAsync())
            {
                try
                {
                    // now we make a stream request
                    await _client.MakeRequestForStreamAsync(_restHelperService.CreateArmSiteMvxRestRequest(siteId, armed));
                    // Because this call sits inside the try, an exception thrown by onSucceeded
                    // also ends up in onFailed.
                    onSucceeded();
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
