/*
 * Caches the list of sites, loading it lazily from local storage and replacing it on refresh from
 * the site service. Each successful refresh is announced over the messenger. A flag records
 * whether any refresh has succeeded yet, so subscribers can tell the first load of fresh data from
 * later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Network.Reachability;

namespace MelleRio.Core
{
    public class SiteDataRefreshedMessage : MvxMessage
    {
        public SiteDataRefreshedMessage(object sender, bool wasFirstRefresh) : base(sender)
        {
            WasFirstRefresh = wasFirstRefresh;
        }

        /// <summary>
        /// True if this message has been sent because the site data is freshly loaded for the first time
        /// </summary>
        public bool WasFirstRefresh { get; private set; }
    }

    public class SiteDataService : ISiteDataService
    {
        private ILocalStorageService _localStorageService;
        private ISiteService _siteService;


        public SiteDataService(ILocalStorageService localStorageService, ISiteService siteService)
        {
            _localStorageService = localStorageService;
            _siteService = siteService;
        }


        public IList<Site> Sites
        {
            get
            {
                // ReadSites turns a missing stored list into an empty one, so Sites never returns
                // null.
                if (_sites == null)
                {
                    _sites = ReadSites();
                }
                return _sites;
            }
            private set
            {
                _sites = value;
            }
        }
        private IList<Site> _sites;
        private bool _didPerformRefresh;


        public Site GetSite(string siteId)
        {
            // Sites with a null id never match.
            return Sites.FirstOrDefault(site =>
                {
                    var currentSiteSiteId = site.SiteId;
                    return currentSiteSiteId != null && currentSiteSiteId.Equals(siteId);
                });
        }


        public void RefreshSites()
        {
            // Starts the refresh without awaiting it; failures are swallowed because no onFailed
            // callback is passed.
            RefreshSites(null, null);
        }

        public async Task RefreshSites(Action<IList<Site>> onSucceeded, Action<Exception> onFailed)
        {
            try
            {
                var refreshedSites = await _siteService.GetSites();
                // The storage write is awaited before the in-memory list changes. A failure leaves
                // the cache and the first-refresh flag untouched and publishes nothing.
                await WriteSites(refreshedSites);

                Sites = refreshedSites;

                if (onSucceeded != null)
                {
                    onSucceeded(refreshedSites);
                }

                NotifyDataHasBeenRefreshed();
            }
            catch (Exception exception)
            {
                if (onFailed != null)
                {
                    onFailed(exception);
                }
            }
        }


        private void NotifyDataHasBeenRefreshed()
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            // WasFirstRefresh is true only for the first successful refresh of this instance.
            // Reset does not clear the flag, so a refresh after Reset reports false.
            messenger.Publish<SiteDataRefreshedMessage>(new SiteDataRefreshedMessage(this, !_didPerformRefresh));
            _didPerformRefresh = true;
        }


        public void Reset()
        {
            // Only the in-memory list is dropped; the next Sites read reloads from storage.
            _sites = null;
        }


        private IList<Site> ReadSites()
        {
            var sites = _localStorageService.ReadSites();
            if (sites == null)
            {
                return new List<Site>();
            }
            return sites;
        }

        private Task WriteSites(IList<Site> sites)
        {
            return Task.Run(() => _localStorageService.WriteSites(sites));
        }
    }
}
