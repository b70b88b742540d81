/*
 * Shows one site's cameras as SiteCameraPair entries in the inherited Cameras collection. Init
 * stores the site id and Start loads the list. From appear to disappear, a
 * SiteDataRefreshedMessage subscription reloads it. Each load fills Cameras from the locally known
 * cameras and then again when the asynchronous refresh returns. Each fill rebuilds the pairs,
 * recomputes which visible cameras are polled and notifies HintTextHidden.
 */
using System.Collections.Generic;
using QuasaDex.Core.Localization;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore;
using System;

namespace MelleRio.Core
{
    public class AbstractSiteDetailViewModel : AbstractSiteCameraPairCollectionViewPresentingViewModel
    {
        #region Variables

        private readonly ICameraDataService _cameraDataService;
        private readonly ISiteDataService _siteDataService;

        /// <summary>
        /// Non-null only between StartReceivingRefreshedSiteMessage and
        /// StopReceivingRefreshedSiteMessage.
        /// </summary>
        private MvxSubscriptionToken _refreshedSiteToken;

        /// <summary>
        /// Set by UpdateCameraListForSite; HintText dereferences it, so HintText can only be read
        /// after Start has run.
        /// </summary>
        protected Site _site;

        public AbstractSiteDetailViewModel(ICameraDataService cameraDataService, ICameraImageUpdateService cameraImageUpdateService, 
                                           IDataPollingService dataPollingService, ISiteDataService siteDataService
)
            : base(cameraImageUpdateService, dataPollingService)
        {
            _cameraDataService = cameraDataService;
            _siteDataService = siteDataService;
        }
        #endregion

        #region SiteId

        public string SiteId { get; set; }

        #endregion

        #region ViewModel lifecycle

        public void Init(string siteId)
        {
            SiteId = siteId;
        }

        public override void Start()
        {
            UpdateCameraListForSite();
        }

        public override void OnViewModelWillAppear()
        {
            base.OnViewModelWillAppear();
            // The subscription is made after the base appear handling, and each disappear removes
            // it again.
            StartReceivingRefreshedSiteMessage();
        }

        public override void OnViewModelWillDisappear()
        {
            base.OnViewModelWillDisappear();
            StopReceivingRefreshedSiteMessage();
        }

        #endregion

        #region List Refresh

        /// <summary>
        /// Pulls in the cameras list, updates our view's list to match, then refreshes the list and updates when done.
        /// </summary>
        private void UpdateCameraListForSite()
        {
            // The site is re-read on every load, so a refreshed-site message also picks up changed
            // site data such as its name.
            _site = _siteDataService.GetSite(SiteId);

            // First use local camera list...
            HandleCameraList(_site, _cameraDataService.GetCamerasForSite(_site));

            // Then update the local server list and call HandleCameraList again
            _cameraDataService.RefreshCamerasForSite(_site, (cameraList) =>
            {
                HandleCameraList(_site, cameraList);
            },
                                                     (exception) =>
            {
                Mvx.Error("Error: {0}", exception);
            }
            );
        }

        private void StartReceivingRefreshedSiteMessage()
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            _refreshedSiteToken = messenger.Subscribe<SiteDataRefreshedMessage>((message) =>
            {
                UpdateCameraListForSite();
            });
        }

        private void StopReceivingRefreshedSiteMessage()
        {
            // The null check makes a second disappear, or a disappear without an appear, do
            // nothing.
            if (_refreshedSiteToken != null)
            {
                var messenger = Mvx.Resolve<IMvxMessenger>();
                messenger.Unsubscribe<SiteDataRefreshedMessage>(_refreshedSiteToken);
                _refreshedSiteToken = null;
            }
        }

        #endregion

        #region Bindings

        public bool HintTextHidden
        {
            // The hint is hidden whenever at least one camera is listed; with 0 cameras this
            // returns false and the hint shows.
            get { return Cameras.Count == 0 ? false : true; }
        }

        public string HintText
        {
            get { return string.Format("{0}\n\n{1}", 
                                       _site.Name.ToUpper(),
                                       I18nProvider.GetString("site_detail_no_cameras_available")); }
        }

        #endregion

        #region List items

        private void HandleCameraList(Site site, IList<Camera> list)
        {
            // A null list leaves the current pairs untouched, so a missing local list does not
            // wipe what is shown.
            if (list == null) return;
            this.Cameras.Clear();

            int currentIndex = 0;

            foreach (Camera camera in list)
            {
                // Only the first camera in the list gets true as the third constructor argument.
                SiteCameraPair pair = new SiteCameraPair(site, camera, currentIndex == 0);
                pair.Image = this._cameraImageUpdateService.RequestLastImage(camera);
                // Each pair starts with the image returned by RequestLastImage, so the loading
                // indicator is hidden from the start.
                pair.LoadingIndicatorHidden = true;
                this.Cameras.Add(pair);

                ++currentIndex;
            }

            // The row indices now point at the new pairs, so the polled cameras are recomputed;
            // indices beyond the new count are skipped.
            UpdatePollingInformationForVisibleRows();

            this.RaisePropertyChanged(() => this.HintTextHidden);
        }

        #endregion
    }
}
