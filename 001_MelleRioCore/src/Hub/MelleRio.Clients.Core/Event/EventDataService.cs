using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace MelleRio.Core
{
	public class EventRefreshedMessage : MvxMessage
	{
		public EventRefreshedMessage(object sender) : base(sender)
		{
		}
	}

    public class UnreadEventsCountChangedMessage : MvxMessage
    {
        public UnreadEventsCountChangedMessage(object sender, int newUnreadEventsCount) : base(sender)
        {
            NewUnreadEventsCount = newUnreadEventsCount;
        }

        public int NewUnreadEventsCount { get; private set; }
    }
}
