using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Cirrious.CrossCore;
using System.Collections.Generic;
using Cirrious.MvvmCross.Plugins.Network.Rest;

namespace MelleRio.Core
{
	/// <summary>
	/// Service for getting events and related data e.g. cameras
	/// </summary>
	public class EventService : IEventService
	{
		private IMvxRestClient _client;
		private IRestHelperService _restHelperService;

		public EventService(IMvxRestClient client, IRestHelperService restHelperService)
		{
			_client = client;
			_restHelperService = restHelperService;
		}

		/// <summary>Gets a list of events.</summary>
		/// <returns>A list of events.</returns>
		/// <exception cref="MissingNetworkConnectionException">If there's no network connection.</exception>
		/// <exception cref="ServerUnavailableException">If the server was not reachable e.g. timeout occurred.</exception>
		/// <exception cref="UnauthorizedAccessException">If the server rejected the login credentials.</exception>
		/// <exception cref="UnsupportedAppVersionException">If the app is too old to be supported anymore. The login response from the app is used to check this.</exception>
		public async Task<IList<EventItem>> GetEvents()
		{
			// With no reachable server, the method throws before any request is made.
			if (!await _restHelperService.IsServerReachableAsync())
				throw new MissingNetworkConnectionException();

			// Make web request.
			var request = _restHelperService.CreateEventsMvxRestRequest(0, 100);
			var response = await _client.MakeRequestForStreamAsync(request);

			// Deserialize response.
			return _restHelperService.ParseResponseFromStringDataWithKey<List<EventItem>>(response, "alarm");
		}
	}
}
