/*
 * Opens the event for a given alarm id by building an MvvmCross view model request and passing it
 * to the view dispatcher. On a phone, or when the platform shows the info view model in a side
 * menu, the request targets the event list and adds a presentation flag to change tab; otherwise
 * it opens the event view directly. Both requests carry the id under the key alarmId.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.Generic;

namespace MelleRio.Core
{
    public class EventViewModelDispatcherService : IEventViewModelDispatcherService
    {
        public EventViewModelDispatcherService()
        {
        }

        public void ShowEventWithAlarmId(string alarmId)
        {
            var viewDispatcher = Mvx.Resolve<Cirrious.MvvmCross.Views.IMvxViewDispatcher>();
            var platformService = Mvx.Resolve<IPlatformService>();

            var request = new Dictionary<string, string>();
            MvxViewModelRequest viewModelRequest = null;
            if (platformService.IsPhone || platformService.IsUsingSideMenuForInfoViewModel)
            {
                request["alarmId"] = alarmId;
                var presentationRequest = new Dictionary<string, string>();
                // The flag value is the string True, produced by bool.ToString.
                presentationRequest.Add(PresentationKeys.ChangeTabPresentationKey, true.ToString());
                viewModelRequest = new MvxViewModelRequest(typeof(EventListViewModel), new MvxBundle(request), new MvxBundle(presentationRequest), null);
            }
            else
            {
                request["alarmId"] = alarmId;
                viewModelRequest = new MvxViewModelRequest(typeof(EventViewModel), new MvxBundle(request), null, null);
            }

            viewDispatcher.ShowViewModel(viewModelRequest);
        }
    }
}
