/*
 * Keeps device-level values in user preferences, each under its own key: a lazily created
 * identifier, the push token and the push-enabled flag. Platform subclasses supply the device name
 * and type.
 */
using System;
using QuasaDex.Core.UserPreferences;

namespace MelleRio.Core
{
    public abstract class AbstractDeviceInfoService : IDeviceInfoService
    {

        private const string UniqueDeviceIdKey = "UniqueDeviceId";
        private const string PushTokenKey = "PushToken";
        private const string PushEnabledKey = "PushEnabled";

        private IUserPreferencesService _userPreferencesService;

        public abstract string DeviceName { get; }

        public abstract string DeviceType { get; }


        protected AbstractDeviceInfoService(IUserPreferencesService userPreferencesService)
        {
            _userPreferencesService = userPreferencesService;
        }
		

        /// <summary>
        /// Creates and stores a GUID when no value is stored yet, then always reads back from
        /// preferences. The same id is returned across launches for as long as the preference
        /// survives. Subclasses may override this.
        /// </summary>
        public virtual string UniqueDeviceId
        {
            get
            {
                if (_userPreferencesService.GetString(UniqueDeviceIdKey) == null)
                {
                    var uniqueDeviceId = Guid.NewGuid().ToString();
                    _userPreferencesService.PutString(UniqueDeviceIdKey, uniqueDeviceId);
                }
                return _userPreferencesService.GetString(UniqueDeviceIdKey);
            }
        }

        public string PushToken
        {
            get { return _userPreferencesService.GetString(PushTokenKey); }
            set { _userPreferencesService.PutString(PushTokenKey, value); }
        }

        public bool PushEnabled
        {
            // Reads false until a value has been stored.
            get { return _userPreferencesService.GetBool(PushEnabledKey, false); }
            set { _userPreferencesService.PutBool(PushEnabledKey, value); }
        }
    }
}
