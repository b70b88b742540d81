using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;

namespace MelleRio.Core
{
    /// <summary>
    /// The main screen: the info list and one of the sites' overview, map or events.
    /// </summary>
    public class SitesViewModel : AbstractSiteLocatingViewModel
    {
        /// <summary>
        /// Grid is the default mode and the only one that does not turn the screenshot button off.
        /// </summary>
        public enum SitesViewMode
        {
            Grid = 0,
            Map = 1,
            Events = 2
        }

        public class SetScreenshotButtonEnabledMessage : MvxMessage
        {
            public SetScreenshotButtonEnabledMessage(object sender, bool screenshotButtonEnabled) : base(sender)
            {
                ScreenshotButtonEnabled = screenshotButtonEnabled;
            }

            public bool ScreenshotButtonEnabled { get; private set; }
        }

        public class SaveCurrentImageToCameraRollMessage : MvxMessage
        {
            public SaveCurrentImageToCameraRollMessage(object sender) : base(sender)
            {
            }
        }

        private readonly IEventDataService _eventDataService;

        private MvxSubscriptionToken _screenshotButtonEnabledToken;
        private MvxSubscriptionToken _unreadEventsCountChangedToken;

        private SitesViewMode _currentViewMode = SitesViewMode.Grid;
        private bool _screenshotButtonEnabled;
        private string _unreadEvents = string.Empty;

        public SitesViewModel(IEventDataService eventDataService)
        {
            _eventDataService = eventDataService;
        }

        public override void Start()
        {
            // The info list is shown first, then the sites view for the device: cards on a phone,
            // a grid otherwise.
            ShowViewModel<InfoListViewModel>();

            if (PlatformService.IsPhone)
            {
                ShowViewModel<SitesCardViewModel>();
            }
            else
            {
                ShowViewModel<SitesGridViewModel>();
            }

            // Sets the badge at start, before the view has appeared.
            UpdateUnreadEventsCount();
        }

        public override void OnViewModelWillAppear()
        {
            base.OnViewModelWillAppear();
            var messenger = Mvx.Resolve<IMvxMessenger>();
            // The tokens are kept in fields so the subscriptions last until
            // OnViewModelWillDisappear, which needs them to unsubscribe.
            _screenshotButtonEnabledToken = messenger.Subscribe<SetScreenshotButtonEnabledMessage>(message => ScreenshotButtonEnabled = message.ScreenshotButtonEnabled);
            _unreadEventsCountChangedToken = messenger.Subscribe<UnreadEventsCountChangedMessage>(message => UpdateUnreadEventsCount());
            // Messages sent while the view was hidden were not received, so the count is read
            // again on every appearance.
            UpdateUnreadEventsCount();
        }

        public override void OnViewModelWillDisappear()
        {
            base.OnViewModelWillDisappear();
            var messenger = Mvx.Resolve<IMvxMessenger>();
            messenger.Unsubscribe<SetScreenshotButtonEnabledMessage>(_screenshotButtonEnabledToken);
            messenger.Unsubscribe<UnreadEventsCountChangedMessage>(_unreadEventsCountChangedToken);
        }

        public SitesViewMode CurrentViewMode
        {
            get { return _currentViewMode; }
        }

        /// <summary>
        /// This is the only way to change the mode. Leaving Grid turns the screenshot button off,
        /// but going back to Grid does not turn it on; that waits for a
        /// SetScreenshotButtonEnabledMessage.
        /// </summary>
        public void SetCurrentViewModeExplicitly(SitesViewMode viewMode)
        {
            _currentViewMode = viewMode;
            RaisePropertyChanged(() => CurrentViewMode);
            if (viewMode != SitesViewMode.Grid)
            {
                ScreenshotButtonEnabled = false;
            }
        }

        public bool ScreenshotButtonEnabled
        {
            get { return _screenshotButtonEnabled; }
            set
            {
                _screenshotButtonEnabled = value;
                RaisePropertyChanged(() => ScreenshotButtonEnabled);
            }
        }

        /// <summary>
        /// The number of unread events for the badge, empty when there are none.
        /// </summary>
        public string UnreadEvents
        {
            get { return _unreadEvents; }
            private set
            {
                _unreadEvents = value;
                RaisePropertyChanged(() => UnreadEvents);
            }
        }

        public void UpdateUnreadEventsCount()
        {
            var count = _eventDataService.UnreadEventsCount;
            // Zero or less gives an empty string, which hides the badge; 3 gives "3".
            UnreadEvents = count > 0 ? count.ToString() : string.Empty;
        }

        public IMvxCommand EventCommand
        {
            // A new command is built on every read of the property.
            get { return new MvxCommand(() => ShowViewModel<EventListViewModel>()); }
        }

        public IMvxCommand ScreenshotCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    var messenger = Mvx.Resolve<IMvxMessenger>();
                    // The view model only announces the request; saving the image is left to
                    // whoever handles the message.
                    messenger.Publish(new SaveCurrentImageToCameraRollMessage(this));
                });
            }
        }
    }
}
