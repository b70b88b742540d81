/*
 * Sends the device's push-notification settings to the server. Both public methods first write the
 * new token or enabled flag into the shared device-info service and then call UpdatePushSettings.
 * The request body is built from those stored values. Errors, including the connectivity
 * exceptions UpdatePushSettings throws, are turned into onFailed calls.
 */
using System;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Network.Reachability;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Newtonsoft.Json.Serialization;

namespace MelleRio.Core
{
    public class PushSettingsService : IPushSettingsService
    {
		private IDeviceInfoService _deviceInfoService;
        private IMvxRestClient _client;
        private IRestHelperService _restHelperService;

        public PushSettingsService(IDeviceInfoService deviceInfoService, IMvxRestClient client, IRestHelperService restHelperService)
        {
			_deviceInfoService = deviceInfoService;
            _client = client;
            _restHelperService = restHelperService;
        }

        public async Task StoreAndDoUpdatePushToken(string pushToken, bool notificationsEnabled, Action onSucceeded, Action<Exception> onFailed)
        {

			// These are stored before the request because CreateUpdatePushSettingsMvxRestRequest
			// reads these properties to build the body. They stay changed even if the update
			// fails.
			_deviceInfoService.PushToken = pushToken;
			_deviceInfoService.PushEnabled = notificationsEnabled;

            try
            {
                await UpdatePushSettings();
                onSucceeded();
            }
            catch (Exception e)
            {
                onFailed(e);
            }
        }

        public async Task DisablePushNotifications(Action onSucceeded, Action<Exception> onFailed)
        {
			_deviceInfoService.PushEnabled = false;

            try
            {
                await UpdatePushSettings();

                // Unlike StoreAndDoUpdatePushToken, this method accepts null callbacks.
                if (onSucceeded != null)
                {
                    onSucceeded();
                }
            }
            catch (Exception e)
            {
                if (onFailed != null)
                {
                    onFailed(e);
                }
            }
        }

        private async Task UpdatePushSettings()
        {
            // The internet check comes before the server check, so an offline device reports
            // MissingNetworkConnectionException rather than ServerUnavailableException.
            if (!(await _restHelperService.IsInternetConnectionAvailableAsync()))
            {
                throw new MissingNetworkConnectionException();
            }

            if (!(await _restHelperService.IsServerReachableAsync()))
            {
                throw new ServerUnavailableException();
            }

            // Only whether the request completes matters here; the returned stream is not read.
            await _client.MakeRequestForStreamAsync(_restHelperService.CreateUpdatePushSettingsMvxRestRequest());
        }
    }
}
