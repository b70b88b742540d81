/*
 * Builds the authenticated REST requests that the other services send, checks connectivity, and
 * parses JSON responses. Server URLs are the login server's host plus "/rest", usually followed by
 * the protocol segment "v8" and a resource path. Every request built here carries the stored
 * username and password as credentials. Requests without a body go out as GET, and those with a
 * body go out as PUT. Responses are read as text and deserialized as a JSON object, and one
 * top-level key is taken from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Network.Reachability;
using Cirrious.MvvmCross.Plugins.Network.Rest;
using Cirrious.CrossCore.Platform;

namespace MelleRio.Core
{
    public class RestHelperService : IRestHelperService
    {
		private IDeviceInfoService _deviceInfoService;
		private ILoginDataService _loginDataService;
		private IPlatformService _platformService;
		private IVersionService _versionService;

		/// <summary>
		/// The version appears both in the path segment ("v8") and in the protocol_support query.
		/// </summary>
		private string ProtocolVersion { get { return "8"; } }
		public string ProtocolVersionString { get { return "v" + ProtocolVersion;} }
		/// <summary>
		/// This joins the platform name and the version name with "V"; for example, platform "P"
		/// and version "3.0" give "PV3.0".
		/// </summary>
		public string ClientId { get { return _platformService.Platform + "V" + _versionService.CurrentVersionName; } }        

        public RestHelperService(IDeviceInfoService deviceInfoService, ILoginDataService loginDataService, IPlatformService platformService, IVersionService versionService)
        {
			_deviceInfoService = deviceInfoService;
			_loginDataService = loginDataService;
			_platformService = platformService;
			_versionService = versionService;
        }

        private string GetBaseUrlString()
        {
            // ServerUrl supplies only the host part, and the https scheme and "/rest" are added
            // here. The login data must therefore be set before any request is built.
            return "https://" + _loginDataService.ServerUrl + "/rest";
        }

		/// <summary>
		/// With version 8 and client "PV3.0" this yields
		/// "/protocol_support?protocol=8&amp;client=PV3.0". CreateLoginMvxRestRequest appends it
		/// directly after "/rest", without the version segment.
		/// </summary>
		private string ProtocolSupportPath { get { return "/protocol_support?protocol=" + ProtocolVersion + "&client=" + ClientId; } }

        public Task<bool> IsInternetConnectionAvailableAsync()
        {
            // The reachability call blocks, so it runs on the thread pool. It probes a fixed
            // outside host rather than the login server, so it tells whether the device is online
            // at all.
            return Task.Run(() => Mvx.Resolve<IMvxReachability>().IsHostReachable("8.8.8.8"));
        }

        public Task<bool> IsServerReachableAsync()
        {
            // This probes the configured server host itself, so it returns false when that host is
            // unreachable even if the device is online.
            return Task.Run(() => Mvx.Resolve<IMvxReachability>().IsHostReachable(_loginDataService.ServerUrl));
        }

        public bool IsUnauthorizedException(Exception e)
        {
            return IsStatusCode(e, HttpStatusCode.Unauthorized);
        }

        public bool IsFileNotFoundException(Exception e)
        {
            return IsStatusCode(e, HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Returns true only for a WebException whose response is an HttpWebResponse with the given
        /// status. Any other exception type, or a WebException without an HTTP response, gives
        /// false.
        /// </summary>
        private bool IsStatusCode(Exception e, HttpStatusCode statusCode)
        {
            if (e is System.Net.WebException)
            {
                var webException = (WebException)e;
                if (webException.Response is System.Net.HttpWebResponse)
                {
                    var httpWebResponse = (HttpWebResponse)webException.Response;
                    if (httpWebResponse.StatusCode == statusCode)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private MvxStringRestRequest CreateMvxRestRequest(string url, string body = null)
        {
            // The presence of a body alone picks the verb: a null body means GET, and any other
            // value means PUT.
            var restRequest = new MvxStringRestRequest(url, body, body == null ? "GET" : "PUT", "application/json");
                restRequest.Credentials = new NetworkCredential(_loginDataService.Username, _loginDataService.Password);
                restRequest.ContentType = "application/json";

            return restRequest;
        }

        public MvxRestRequest CreateLoginMvxRestRequest()
        {
            string url = GetBaseUrlString() + ProtocolSupportPath;
            return CreateMvxRestRequest(url);
        }

        public MvxRestRequest CreateUserMvxRestRequest()
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/user";
            return CreateMvxRestRequest(url);
        }
        public MvxRestRequest CreateEventsMvxRestRequest(int pageNumber, int pageSize)
        {
            // page and pageSize are inserted as given; for example, 2 and 20 give
            // ".../v8/alarms?page=2&pageSize=20".
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/alarms?page=" + pageNumber + "&pageSize=" + pageSize;
            return CreateMvxRestRequest(url);
        }
        public MvxRestRequest CreateSitesMvxRestRequest()
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/sites";
            return CreateMvxRestRequest(url);
        }
        public MvxRestRequest CreateArmSiteMvxRestRequest(string siteId, bool armed)
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/sites/" + siteId + "/arming";
            // Convert.ToString gives "True" or "False", and lowercasing turns it into the JSON
            // literal true or false.
            string body = Convert.ToString(armed).ToLowerInvariant();
            return CreateMvxRestRequest(url, body);
        }
        public MvxRestRequest CreateCamerasMvxRestRequest(string siteId)
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/sites/" + siteId + "/video_inputs";
            return CreateMvxRestRequest(url);
        }
        public MvxRestRequest CreateCameraImageUrlMvxRestRequest(string videoInputId)
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/video_inputs/" + videoInputId + "/jpg_url";
            return CreateMvxRestRequest(url);
        }
        public MvxRestRequest CreateLocalCameraImageUrlMvxRestRequest(string ipAddress)
        {
            // This request goes straight to the given address instead of the login server, yet it
            // still carries the login credentials.
            string url = "https://" + ipAddress + "/snap.jpg?JpegCam=1&JpegBurst=1";
            return CreateMvxRestRequest(url);
        }

        public MvxRestRequest CreatePasswordValidationMvxRestRequest(String password)
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/password_validator";
            // The password itself becomes the PUT body, sent as-is.
            return CreateMvxRestRequest(url, password);
        }

        public MvxRestRequest CreateChangePasswordMvxRestRequest(String password)
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/user/password";
            return CreateMvxRestRequest(url, password);
        }

        public MvxRestRequest CreateProviderMvxRestRequest()
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/provider";
            return CreateMvxRestRequest(url);
        }

        public MvxRestRequest CreateUpdateSiteLocationMvxRestRequest(string siteId, double latitude, double longitude)
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/sites/" + siteId + "/location";
            Dictionary<string, Dictionary<string, double>> locationDictionary = new Dictionary<string, Dictionary<string, double>>();
            Dictionary<string, double> innerDictionary = new Dictionary<string, double>();
            innerDictionary.Add("latitude", latitude);
            innerDictionary.Add("longitude", longitude);
            locationDictionary.Add("location", innerDictionary);
            var jsonConverter = Mvx.Resolve<IMvxJsonConverter>();
            // Serializes to {"location":{"latitude":...,"longitude":...}}.
            var body = jsonConverter.SerializeObject(locationDictionary);

            return CreateMvxRestRequest(url, body);
        }

        public MvxRestRequest CreateUpdatePushSettingsMvxRestRequest()
        {
            string url = GetBaseUrlString() + "/" + ProtocolVersionString + "/notification_settings";
            var jsonConverter = Mvx.Resolve<IMvxJsonConverter>();
			// The JSON is assembled by hand. DeviceName goes through the serializer, so it is
			// quoted and escaped, and the enabled flag becomes true or false. The id, token and
			// type are placed between literal quotes as they are.
			string body = "{ \"userDevice\" : {\"deviceId\": \"" + _deviceInfoService.UniqueDeviceId + "\", \"deviceName\": " + jsonConverter.SerializeObject(_deviceInfoService.DeviceName) + ", \"deviceToken\": \"" + _deviceInfoService.PushToken + "\", \"enabled\": " + _deviceInfoService.PushEnabled.ToString().ToLowerInvariant() + ", \"deviceType\": \"" + _deviceInfoService.DeviceType + "\"}}";
            return CreateMvxRestRequest(url, body);
        }

        public string ParseResponseAsString(MvxStreamRestResponse response)
        {
            // The using block disposes the response stream, so a response can be parsed only once.
            using (Stream stream = response.Stream)
            {
                StreamReader reader = new StreamReader(stream);
                return reader.ReadToEnd();
            }
        }

        public T ParseResponseFromResponseDataWithKey<T>(MvxStreamRestResponse response, string key)
        {
            var jsonString = ParseResponseAsString(response);
            return ParseResponseFromStringDataWithKey<T>(jsonString, key);
        }

        public T ParseResponseFromStringDataWithKey<T>(string response, string key)
        {
            var jsonConverter = Mvx.Resolve<IMvxJsonConverter>();
            // The whole top-level object is read as a dictionary of T, so every top-level value
            // must convert to T, not just the one under key.
            var jsonData = jsonConverter.DeserializeObject<Dictionary<string, T>>(response);
            T value;
            if (jsonData.TryGetValue(key, out value)) {
                return value;
            }

            // A missing key gives default(T), which is null for reference types, instead of an
            // exception.
            return default(T);
        }
    }
}
