/*
 * Fetches the list of sites from the server through the MvvmCross REST client. The request and
 * response parsing are delegated to the REST helper service, which builds the sites request and
 * pulls the list from the response under the "site" key.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Network.Reachability;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.CrossCore.Platform;

namespace MelleRio.Core
{
    public class SiteService : ISiteService
    {
        private IMvxRestClient _client;
        private IRestHelperService _restHelperService;

        public SiteService(IMvxRestClient client, IRestHelperService restHelperService)
        {
            _client = client;
            _restHelperService = restHelperService;
        }

        public async Task<IList<Site>> GetSites()
        {
            // The reachability check comes first, so an unreachable server raises
            // MissingNetworkConnectionException instead of a failed request.
            if (! await _restHelperService.IsServerReachableAsync())
            {
                throw new MissingNetworkConnectionException();
            }

            string data = await _client.MakeRequestForStreamAsync(_restHelperService.CreateSitesMvxRestRequest());
            // The raw response text is handed to the helper, which extracts the value stored under
            // the "site" key and returns it as the list of sites.
            return _restHelperService.ParseResponseFromStringDataWithKey<List<Site>>(data, "site");
        }
    }
}
