using Cirrious.MvvmCross.Plugins.Messenger;

namespace MelleRio.Core
{
    /// <summary>
    /// Events of a site (list and detail side by side where the platform has no side menu); carries the event screens' messages.
    /// </summary>
    public class EventViewModel : MelleRioViewModel
    {
        /// <summary>
        /// Published by the detail's ScreenshotCommand and handled by every subscribed detail view
        /// model.
        /// </summary>
        public class SaveEventDataToCameraRollMessage : MvxMessage
        {
            public SaveEventDataToCameraRollMessage(object sender) : base(sender)
            {
            }
        }

        /// <summary>
        /// Carries the enabled state as computed when the message was published.
        /// </summary>
        public class SetScreenshotButtonEnabledMessage : MvxMessage
        {
            public SetScreenshotButtonEnabledMessage(object sender, bool screenshotButtonEnabled) : base(sender)
            {
                ScreenshotButtonEnabled = screenshotButtonEnabled;
            }

            public bool ScreenshotButtonEnabled { get; private set; }
        }
    }
}
