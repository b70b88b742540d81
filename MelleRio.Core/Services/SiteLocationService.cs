/*
 * Uploads a site's stored latitude and longitude to the server as a location PUT, and reports
 * success or failure through the given callbacks.
 */
using System;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Network.Reachability;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Newtonsoft.Json.Serialization;

namespace MelleRio.Core
{
    public class SiteLocationService : ISiteLocationService
    {
        private IMvxRestClient _client;
        private IRestHelperService _restHelperService;

        public SiteLocationService(IMvxRestClient client, IRestHelperService restHelperService)
        {
            _client = client;
            _restHelperService = restHelperService;
        }

        public async Task UpdateLocationForSite(Site site, Action onSucceeded, Action<Exception> onFailed)
        {
            // An unreachable server is reported as MissingNetworkConnectionException before any
            // request is built.
            if (await _restHelperService.IsServerReachableAsync())
            {
                try
                {
                    // The site's fields are read here, inside the try, so a null site surfaces
                    // through onFailed rather than as a thrown exception.
                    await _client.MakeRequestForStreamAsync(_restHelperService.CreateUpdateSiteLocationMvxRestRequest(site.SiteId, site.Latitude, site.Longitude));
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
