/*
 * Lists the sites whose latitude and longitude are both zero and lets the user pick one. Start
 * builds that collection once from the site data service. A pick publishes a LocateNewSiteMessage
 * carrying the site, then closes this view model.
 */
using System.Collections.ObjectModel;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace MelleRio.Core
{
    public class LocateSiteViewModel : MelleRioViewModel
    {
        private readonly ISiteDataService _siteDataService;

        public LocateSiteViewModel(ISiteDataService dataService)
        {
            _siteDataService = dataService;
        }

        public override void Start()
        {
            ObservableCollection<Site> collection = new ObservableCollection<Site>();
            foreach (Site site in _siteDataService.Sites)
            {
                // Only an exact zero for both values counts as no location; a site at latitude 0
                // with a non-zero longitude is left out.
                if (site.Latitude == 0 && site.Longitude == 0)
                {
                    collection.Add(site);
                }
            }
            this.SitesWithoutLocation = collection;
        }

        public void LocateNewSite(Site site)
        {
            IMvxMessenger messenger = Mvx.Resolve<IMvxMessenger>();
            // Any view model subscribed to this message gets the chosen site; this one only
            // publishes it.
            messenger.Publish(new AbstractSiteLocatingViewModel.LocateNewSiteMessage(this, site));
            this.Close(this);
        }

        public ObservableCollection<Site> SitesWithoutLocation
        {
            get { return _sitesWithoutLocation; }
            set
            {
                _sitesWithoutLocation = value;
                this.RaisePropertyChanged(() => SitesWithoutLocation);
            }
        }
        /// <summary>
        /// Starts as an empty collection so that bindings read before Start see no sites instead of
        /// null.
        /// </summary>
        private ObservableCollection<Site> _sitesWithoutLocation = new ObservableCollection<Site>();

        #region Select

        public IMvxCommand SiteSelectedCommand
        {
            get
            {
                // Each read of the property builds a new command that hands the tapped site to
                // LocateNewSite.
                return new MvxCommand<Site>(site => {
                    LocateNewSite(site);
                    this.Close(this);
                });
            }
        }

        #endregion
    }
}
