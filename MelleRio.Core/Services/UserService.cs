/*
 * Fetches the current user from the server through the MvvmCross REST client. The helper service
 * builds the user request and extracts the User from the response under the "user" key.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Network.Reachability;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.CrossCore.Platform;

namespace MelleRio.Core
{
    public class UserService : IUserService
    {
        private IMvxRestClient _client;
        private IRestHelperService _restHelperService;

        public UserService(IMvxRestClient client, IRestHelperService restHelperService)
        {
            _client = client;
            _restHelperService = restHelperService;
        }

        public async Task<User> GetUser()
        {
            // An unreachable server raises MissingNetworkConnectionException before any request is
            // made.
            if (!await _restHelperService.IsServerReachableAsync())
            {
                throw new MissingNetworkConnectionException();
            }

            string data = await _client.MakeRequestForStreamAsync(_restHelperService.CreateUserMvxRestRequest());
            // The response is parsed by the helper, which reads the value under the "user" key.
            return _restHelperService.ParseResponseFromStringDataWithKey<User>(data, "user");
        }
    }
}
