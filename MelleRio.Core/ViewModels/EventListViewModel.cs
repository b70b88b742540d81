/*
 * Lists the alarm events grouped by the first ten characters of their DateAndTime. It can also
 * open one event given by alarm id. Start builds the groups from the cached events and asks for a
 * refresh. While the view is visible, each EventRefreshedMessage rebuilds the groups on the main
 * thread. Every rebuild looks for the pending alarm id. Once the alarm is found, its position is
 * published and its detail opened, and the id is cleared so it opens only once.
 */
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;

namespace MelleRio.Core
{
    /// <summary>
    /// The alarm events, grouped by day; opens an event's detail (also for the alarm of a push notification).
    /// </summary>
    public class EventListViewModel : MelleRioViewModel
    {
        public class EventGroup : List<EventItem>
        {
            public EventGroup(string title, IEnumerable<EventItem> items) : base(items)
            {
                Title = title;
            }

            public string Title { get; private set; }
        }

        private readonly IEventDataService _eventDataService;

        private MvxSubscriptionToken _refreshedEventToken;
        private IList<EventGroup> _groups = new List<EventGroup>();
        private string _alarmIdToOpen;
        /// <summary>
        /// Stays -1 until OpenAlarm finds the pending alarm in the groups.
        /// </summary>
        private int _alarmToOpenSection = -1;
        private int _alarmToOpenRow = -1;

        public EventListViewModel(IEventDataService eventDataService)
        {
            _eventDataService = eventDataService;
        }

        /// <summary>
        /// alarmId comes from navigation parameters, for example from a push notification. It stays
        /// pending until a rebuild of the groups contains that alarm.
        /// </summary>
        public void Init(string alarmId = null)
        {
            _alarmIdToOpen = alarmId;
        }

        public override void Start()
        {
            UpdateGroups();
            // The refreshed list reaches this view model only through EventRefreshedMessage, which
            // is handled only while subscribed.
            _eventDataService.RefreshEvents();
        }

        public override void OnViewModelWillAppear()
        {
            base.OnViewModelWillAppear();
            var messenger = Mvx.Resolve<IMvxMessenger>();
            // Handlers can arrive off the UI thread, so Groups is rebuilt through
            // InvokeOnMainThread for the bound list.
            _refreshedEventToken = messenger.Subscribe<EventRefreshedMessage>(message => InvokeOnMainThread(UpdateGroups));
        }

        public override void OnViewModelWillDisappear()
        {
            base.OnViewModelWillDisappear();
            // The null check makes repeated disappear calls harmless. Clearing the token allows a
            // fresh subscription on the next appearance.
            if (_refreshedEventToken != null)
            {
                Mvx.Resolve<IMvxMessenger>().Unsubscribe<EventRefreshedMessage>(_refreshedEventToken);
                _refreshedEventToken = null;
            }
        }

        public IList<EventGroup> Groups
        {
            get { return _groups; }
            private set
            {
                _groups = value;
                RaisePropertyChanged(() => Groups);
            }
        }

        /// <summary>
        /// Section of the event opened from a push notification, -1 if none.
        /// </summary>
        public int AlarmToOpenSection
        {
            get { return _alarmToOpenSection; }
        }

        /// <summary>
        /// Row (within its section) of the event opened from a push notification, -1 if none.
        /// </summary>
        public int AlarmToOpenRow
        {
            get { return _alarmToOpenRow; }
        }

        public IMvxCommand EventSelectedCommand
        {
            get { return new MvxCommand<EventItem>(ShowEvent); }
        }

        private void ShowEvent(EventItem item)
        {
            // The event is marked read before navigating. The detail view model receives only the
            // alarm id.
            _eventDataService.MarkEventAsRead(item);
            ShowViewModel<EventDetailViewModel>(new { alarmId = item.AlarmId });
        }

        private void UpdateGroups()
        {
            // GroupBy keeps the order in which keys first appear, and keeps the items' order
            // within each group. A 16-character DateAndTime is grouped under its first 10
            // characters. Shorter or null values form their own group keyed by the whole value.
            Groups = _eventDataService.Events
                .GroupBy(item => item.DateAndTime != null && item.DateAndTime.Length >= 10 ? item.DateAndTime.Substring(0, 10) : item.DateAndTime)
                .Select(group => new EventGroup(group.Key, group))
                .ToList();

            if (_alarmIdToOpen != null)
            {
                // If the alarm is not in the current events, the id stays pending and is checked
                // again on the next refresh.
                OpenAlarm(_alarmIdToOpen);
            }
        }

        private void OpenAlarm(string alarmId)
        {
            for (int section = 0; section < Groups.Count; section++)
            {
                // The row is an index within its group, not within the whole list.
                var row = Groups[section].FindIndex(item => item.AlarmId == alarmId);
                if (row != -1)
                {
                    // The id is cleared before navigating, so later rebuilds do not reopen the
                    // same event.
                    _alarmIdToOpen = null;
                    _alarmToOpenSection = section;
                    _alarmToOpenRow = row;
                    RaisePropertyChanged(() => AlarmToOpenSection);
                    RaisePropertyChanged(() => AlarmToOpenRow);
                    ShowEvent(Groups[section][row]);
                    return;
                }
            }
        }
    }
}
