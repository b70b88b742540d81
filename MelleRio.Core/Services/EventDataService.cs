/*
 * Keeps the alarm event list and the set of alarm ids the user has read, and announces changes
 * over the MvvmCross messenger. Events load lazily from local storage and are replaced by
 * RefreshEvents. That method fetches from the event service, writes the list to storage, then
 * publishes a refresh message and the new unread count. Read state lives in user preferences as a
 * list of alarm ids, apart from the event list, so it survives refreshes. Every write of that list
 * also publishes the unread count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using QuasaDex.Core.UserPreferences;

namespace MelleRio.Core
{
	public class EventRefreshedMessage : MvxMessage
	{
		public EventRefreshedMessage(object sender) : base(sender)
		{
		}
	}

    /// <summary>
    /// Carries the unread count as computed at publish time.
    /// </summary>
    public class UnreadEventsCountChangedMessage : MvxMessage
    {
        public UnreadEventsCountChangedMessage(object sender, int newUnreadEventsCount) : base(sender)
        {
            NewUnreadEventsCount = newUnreadEventsCount;
        }

        public int NewUnreadEventsCount { get; private set; }
    }

    /// <summary>
    /// Handles the alarm events, i.e. loads and stores them and keeps track of the events the user has seen.
    /// </summary>
    public class EventDataService : IEventDataService
    {
        private const string ReadAlarmIdsPreferencesKey = "readAlarmIdsPreferencesKey";

        private readonly IEventService _eventService;
        private readonly ILocalStorageService _localStorageService;
        private readonly IUserPreferencesService _userPreferencesService;

        private IList<EventItem> _events;

        public EventDataService(IEventService eventService, ILocalStorageService localStorageService, IUserPreferencesService userPreferencesService)
        {
            _eventService = eventService;
            _localStorageService = localStorageService;
            _userPreferencesService = userPreferencesService;
        }

        public IList<EventItem> Events
        {
            get
            {
                if (_events == null)
                {
                    // A missing stored list becomes an empty one, so Events never returns null.
                    _events = _localStorageService.ReadEvents() ?? new List<EventItem>();
                }
                return _events;
            }
        }

        public int UnreadEventsCount
        {
            get
            {
                var readAlarmIds = ReadAlarmIds();
                // Example: events with alarm ids A, B and C and read ids [B, X] give 2; read ids
                // with no matching event are ignored.
                return Events.Count(item => !readAlarmIds.Contains(item.AlarmId));
            }
        }

        public EventItem GetEvent(string alarmId)
        {
            // Events whose alarm id is null never match, even when alarmId itself is null.
            return Events.FirstOrDefault(item => item.AlarmId != null && item.AlarmId.Equals(alarmId));
        }

        public void MarkEventAsRead(EventItem eventItem)
        {
            var readAlarmIds = ReadAlarmIds();
            // An id that is already read skips the write, and so the count message as well.
            if (eventItem != null && !readAlarmIds.Contains(eventItem.AlarmId))
            {
                readAlarmIds.Add(eventItem.AlarmId);
                WriteReadAlarmIds(readAlarmIds);
            }
        }

        public void MarkAllEventsAsRead()
        {
            var readAlarmIds = ReadAlarmIds();
            foreach (var item in Events.Where(item => !readAlarmIds.Contains(item.AlarmId)))
            {
                readAlarmIds.Add(item.AlarmId);
            }
            // Writes and publishes even when nothing was added.
            WriteReadAlarmIds(readAlarmIds);
        }

        public void RefreshEvents()
        {
            // Starts the asynchronous refresh without awaiting it, so this returns before the
            // fetch finishes. Failures are swallowed because no onFailed callback is passed.
            RefreshEvents(null, null);
        }

        public async Task RefreshEvents(Action<IList<EventItem>> onSucceeded, Action<Exception> onFailed)
        {
            try
            {
                var refreshedEvents = await _eventService.GetEvents() ?? new List<EventItem>();
                // The storage write runs on a thread-pool task, and _events is replaced only after
                // it completes. A failed write leaves the old list in memory and publishes
                // nothing.
                await Task.Run(() => _localStorageService.WriteEvents(refreshedEvents));

                _events = refreshedEvents;

                if (onSucceeded != null)
                {
                    onSucceeded(refreshedEvents);
                }

                var messenger = Mvx.Resolve<IMvxMessenger>();
                messenger.Publish(new EventRefreshedMessage(this));
                messenger.Publish(new UnreadEventsCountChangedMessage(this, UnreadEventsCount));
            }
            catch (Exception exception)
            {
                if (onFailed != null)
                {
                    onFailed(exception);
                }
            }
        }

        public void Reset()
        {
            // Drops only the cached list, so the next Events read reloads from local storage; read
            // ids are kept.
            _events = null;
        }

        private IList<string> ReadAlarmIds()
        {
            return _userPreferencesService.GetList(ReadAlarmIdsPreferencesKey, new List<string>());
        }

        private void WriteReadAlarmIds(IList<string> readAlarmIds)
        {
            _userPreferencesService.PutList(ReadAlarmIdsPreferencesKey, readAlarmIds);
            Mvx.Resolve<IMvxMessenger>().Publish(new UnreadEventsCountChangedMessage(this, UnreadEventsCount));
        }
    }
}
