/*
 * Bridges platform push callbacks to the shared services. Registration results go to the push
 * settings service, and incoming notifications become alerts. An alarm id kept as deep-link
 * information lets the user jump to that event's details. The deep-link dictionary is the shared
 * state: SetDeepLinkInformationWithAlarmId fills it, CanShowEventDetailsFromDeepLink checks it,
 * and both following the link and declining the alert clear it. A platform subclass implements
 * registration and reacts in DidRegisterForPushNotifications, which runs only after the token has
 * been stored successfully.
 */
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using QuasaDex.Core.Localization;

namespace MelleRio.Core
{
    public abstract class AbstractPlatformPushService : IPlatformPushService
    {

        private IPushSettingsService _pushSettingsService;
        private IAlertService _alertService;
        private ILoginDataService _loginDataService;
        private IEventDataService _eventDataService;
        private IEventViewModelDispatcherService _eventDispatcherService;
        /// <summary>
        /// Set while an incoming alert is on screen. Messages that arrive meanwhile are dropped
        /// rather than queued, including their event refresh, and every dismissal callback resets
        /// the flag.
        /// </summary>
        private bool _isDisplayingAlert;

        public abstract void RegisterForPushNotifications();
        protected abstract void DidRegisterForPushNotifications();

        protected AbstractPlatformPushService(IPushSettingsService pushSettingsService, IAlertService alertService, 
                                              ILoginDataService loginDataService, IEventDataService eventDataService, 
                                              IEventViewModelDispatcherService eventDispatcherService)
        {
            _pushSettingsService = pushSettingsService;
            _alertService = alertService;
            _loginDataService = loginDataService;
            _eventDataService = eventDataService;
            _eventDispatcherService = eventDispatcherService;
        }

        public IDictionary<string, string> CurrentDeepLinkInformation { get; set; }


        public void PlatformDidRegisterForPushNotificationsWithToken(string pushToken, bool notificationsEnabled)
        {
            _pushSettingsService.StoreAndDoUpdatePushToken(pushToken, notificationsEnabled, () =>
            {
                Mvx.Trace("Successfully updated push settings with pushToken " + pushToken);
                DidRegisterForPushNotifications();
            }, ex =>
            {
                Mvx.Trace ("Failed to update push settings with pushToken " + pushToken + ". Exception: " + ex);
            });
        }

        /// <summary>
        /// Passes a null token and a disabled flag to the settings service. Only tracing follows,
        /// and no subclass hook is called on either outcome.
        /// </summary>
        public void PlatformDidFailToRegisterForPushNotifications()
        {
            _pushSettingsService.StoreAndDoUpdatePushToken(null, false, () =>
            {
                Mvx.Trace("Successfully updated push settings without pushToken");
            }, ex =>
            {
                Mvx.Trace("Failed to update push settings without pushToken. Exception: " + ex);
            });
        }

        public void ShowIncomingAlert(string message)
        {
            if (!_isDisplayingAlert)
            {
                _isDisplayingAlert = true;
                _eventDataService.RefreshEvents(); //this way we can get a possibly new alarm id that we need in case we want to navigate to the event details - if the event data refresh isn't finished when we need the id, the "Show" button won't be displayed because the deep link info isn't complete
                // The Show choice is offered only with a valid login and an alarm id already
                // present in the deep-link info. Otherwise a plain info alert appears and the
                // deep-link info is left as it was.
                if (_loginDataService.IsValid && CanShowEventDetailsFromDeepLink())
                {
                    _alertService.ShowConfirmationAlert(I18nProvider.GetString("event_alert_title"), message, I18nProvider.GetString("common_show"), I18nProvider.GetString("common_cancel"), () =>
                    {
                        ShowEventDetailsFromAlert();
                        // By this point ShowEventDetailsFromDeepLink has already discarded the
                        // deep-link info, so only the alert flag remains to reset.
                        _isDisplayingAlert = false;
                    }, () =>
                    {
                        CurrentDeepLinkInformation = null;
                        _isDisplayingAlert = false;
                    });
                }
                else
                {
                    _alertService.ShowInfoAlert(I18nProvider.GetString("event_alert_title"), message, () => _isDisplayingAlert = false);
                }
            }
        }

        public void SetDeepLinkInformationWithAlarmId(string alarmId)
        {
            var deepLinkInformation = new Dictionary<string, string>();
            deepLinkInformation.Add("alarmId", alarmId);
            CurrentDeepLinkInformation = deepLinkInformation;
        }

        public bool CanShowEventDetailsFromDeepLink()
        {
            return CurrentDeepLinkInformation != null && CurrentDeepLinkInformation.ContainsKey("alarmId");
        }

        /// <summary>
        /// Virtual so a platform can change what tapping Show does; the base version just follows
        /// the stored deep link.
        /// </summary>
        public virtual void ShowEventDetailsFromAlert()
        {
            ShowEventDetailsFromDeepLink();
        }

        public void ShowEventDetailsFromDeepLink()
        {
            if (CanShowEventDetailsFromDeepLink()) 
            {
                var alarmId = CurrentDeepLinkInformation["alarmId"];
                // Cleared before dispatching, so a later call finds nothing to show and does not
                // navigate to the same alarm again.
                CurrentDeepLinkInformation = null;

                _eventDispatcherService.ShowEventWithAlarmId(alarmId);
            }
        }

    }
}
