/*
 * Declares the event list with an unread count, lookup by alarm id, marking one or all events
 * read, plain and callback-based refresh, and Reset.
 */
using System;
using System.Collections.Generic;

namespace MelleRio.Core
{
	public interface IEventDataService
	{
		IList<EventItem> Events { get; }

		int UnreadEventsCount { get; }

		EventItem GetEvent(string alarmId);

		void MarkEventAsRead(EventItem eventItem);

		void MarkAllEventsAsRead();

		void RefreshEvents();

		System.Threading.Tasks.Task RefreshEvents(Action<IList<EventItem>> onSucceeded, Action<Exception> onFailed);

		void Reset();
	}
}
