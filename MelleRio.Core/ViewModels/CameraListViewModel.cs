/*
 * Presents one site's cameras as CameraImagePair items together with the site's arming switch,
 * title and hint text. Init looks up Site and User and records an optional camera to preselect.
 * Start shows the locally known cameras and requests a refresh whose callbacks end the loading
 * state. While the view is visible, it listens for site-refresh messages and, on phones, writes
 * image updates into the matching pair; visible row indices decide which cameras are polled. An
 * arming change is shown at once and reverted if the arming service reports failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using QuasaDex.Core.Localization;

namespace MelleRio.Core
{
    public class CameraListViewModel : MelleRioViewModel
    {
        private readonly IAlertService _alertService;
        private readonly ICameraDataService _cameraDataService;
        private readonly ISiteArmingService _siteArmingService;
        private readonly ISiteDataService _siteDataService;
        private readonly IUserDataService _userDataService;
        private readonly ICameraImageUpdateService _cameraImageUpdateService;
        private readonly IDataPollingService _dataPollingService;

        private MvxSubscriptionToken _refreshedSiteToken;

        /// <summary>
        /// Set once the user opens a camera detail; after that, replacing AvailableCameras no
        /// longer re-raises InitiallySelectedIndex, so a reload does not move the selection back.
        /// </summary>
        private bool _userHasManuallyPerformedASelection = false;

        public CameraListViewModel(IAlertService alertService, ICameraDataService cameraDataService,
                                   ISiteArmingService siteArmingService, ISiteDataService siteDataService, IUserDataService userDataService,
                                   ICameraImageUpdateService cameraImageUpdateService, IDataPollingService dataPollingService)
        {
            this._alertService = alertService;
            this._cameraDataService = cameraDataService;
            this._siteArmingService = siteArmingService;
            this._siteDataService = siteDataService;
            this._userDataService = userDataService;
            this._cameraImageUpdateService = cameraImageUpdateService;
            this._dataPollingService = dataPollingService;
        }

        public void Init(string siteId, string selectedVideoInputId = null)
        {
            Site = _siteDataService.GetSite(siteId);
            User = _userDataService.User;
            // A null id keeps the earlier value; with no id at all, InitiallySelectedIndex returns
            // -1.
            if (selectedVideoInputId != null) _initiallySelectedVideoInputId = selectedVideoInputId;
        }

        public override void Start()
        {
            // An empty list is assigned before loading so GetFirstOrDefaultPairForCamera and
            // HintTextHidden never read a null list.
            AvailableCameras = new List<CameraImagePair>();
            // User will be populated by Init
            // Site is populated by Init
            LoadCameras();
        }

        public override void OnViewModelWillAppear()
        {
            base.OnViewModelWillAppear();
            StartReceivingRefreshedSiteMessage();
            StartUpdatingCurrentImage();
        }

        public override void OnViewModelWillDisappear()
        {
            base.OnViewModelWillDisappear();
            StopReceivingRefreshedSiteMessage();
            StopUpdatingCurrentImage();
        }

        protected override void OnApplicationWillEnterForegroundMessage(QuasaDex.Core.ApplicationWillEnterForegroundMessage message)
        {
            base.OnApplicationWillEnterForegroundMessage(message);

            // On return to the foreground, sites are refreshed first and then this site's cameras;
            // a camera refresh failure logs and closes this view model, and the site refresh gets
            // a null failure callback.
            _siteDataService.RefreshSites((sites) =>
            {
                _cameraDataService.RefreshCamerasForSite(Site, OnSucceeded, (exception) =>
                {
                    Mvx.Error("Error: {0}", exception);
                    this.Close(this);
                });
            }, null);

            // Image updates restart right away and do not wait for either refresh.
            StartUpdatingCurrentImage();
        }

        protected override void OnApplicationDidEnterBackgroundMessage(QuasaDex.Core.ApplicationDidEnterBackgroundMessage message)
        {
            base.OnApplicationDidEnterBackgroundMessage(message);
            StopUpdatingCurrentImage();
        }

        /// <summary>
        /// Both properties raise change notifications, so a bound cell can swap in a new image
        /// without the list being replaced.
        /// </summary>
        public class CameraImagePair : MvxNotifyPropertyChanged
        {
            private Camera _camera;
            private Image _image;

            public Camera Camera
            {
                get { return _camera; }
                set
                {
                    _camera = value;
                    this.RaisePropertyChanged(() => this.Camera);
                }
            }

            public Image Image
            {
                get { return _image; }
                set
                {
                    _image = value;
                    this.RaisePropertyChanged(() => this.Image);
                }
            }
        }

        #region Site

        private Site _site;

        /// <summary>
        /// Every assignment, including those from refresh messages and OnSucceeded, raises all the
        /// bound properties derived from the site.
        /// </summary>
        private Site Site
        {
            get { return _site; }
            set
            {
                _site = value;
                RaisePropertyChanged(() => IsArmingAllowed);
                RaisePropertyChanged(() => IsArmed);
                RaisePropertyChanged(() => SiteArmingHelpText);
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => HintText);
            }
        }

        #endregion

        #region User

        private User User { get; set; }

        #endregion

        #region Loading Cameras

        /// <summary>
        /// True from LoadCameras until OnSucceeded or OnFailed, which keeps the hint hidden while
        /// the list may still fill.
        /// </summary>
        private bool isLoading = false;

        private void LoadCameras()
        {
            isLoading = true;

            // Try to update the camera list with the local CameraDataService information
            IList<Camera> localServiceCameraList = _cameraDataService.GetCamerasForSite(Site);
            // A null local list is skipped, so the empty list from Start stays until the refresh
            // answers.
            if (localServiceCameraList != null) UpdateAvailableCameras(localServiceCameraList);

            // OnSucceeded is also the success callback of the foreground refresh, so both paths
            // update the list the same way.
            _cameraDataService.RefreshCamerasForSite(Site, OnSucceeded, OnFailed);
        }

        private void UpdateAvailableCameras(IList<Camera> cameras)
        {
            // A new list is built and assigned whole, so the setter raises AvailableCameras and,
            // if no manual selection has happened, InitiallySelectedIndex.
            List<CameraImagePair> pairs = new List<CameraImagePair>();
            foreach (Camera camera in cameras)
            {
                CameraImagePair pair = new CameraImagePair();
                pair.Camera = camera;
                pair.Image = _cameraImageUpdateService.RequestLastImage(camera);
                pairs.Add(pair);
            }
            AvailableCameras = pairs;
        }

        public bool HintTextHidden
        {
            // While loading, the hint is hidden; after loading, 0 cameras gives false, so the hint
            // shows.
            get { return isLoading ? true : AvailableCameras.Count != 0; }
        }

        public string HintText
        {
            get { return QuasaDex.Core.Localization.I18nProvider.GetString("site_detail_no_cameras_available"); }
        }

        private List<CameraImagePair> _availableCameras;

        public List<CameraImagePair> AvailableCameras
        {
            get { return _availableCameras; }
            set
            {
                _availableCameras = value;
                RaisePropertyChanged(() => AvailableCameras);
                if (!_userHasManuallyPerformedASelection)
                {
                    RaisePropertyChanged(() => InitiallySelectedIndex);
                }
            }
        }

        private string _initiallySelectedVideoInputId;
        public int InitiallySelectedIndex
        {
            get
            {
                // A linear search by VideoInputId where the first match wins; for example, a match
                // at the third camera returns 2, and no id or no match returns -1.
                if (_initiallySelectedVideoInputId != null && AvailableCameras != null)
                {
                    for (int i = 0; i < AvailableCameras.Count; i++)
                    {
                        if (AvailableCameras[i].Camera.VideoInputId == _initiallySelectedVideoInputId)
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }

        public string Title
        {
            get 
            { 
                // The result is at most 22 characters including the ellipsis.
                int maxCharacterCount = 22;  

                string siteName = Site.Name;

                if(siteName.Length > maxCharacterCount)
                {
                    // The length reduces to maxCharacterCount - 3; for example, a 30-character
                    // name keeps its first 19 characters and then gets "...", giving 22. Names of
                    // 22 characters or fewer are left unchanged.
                    siteName = siteName.Substring(0, siteName.Length - (siteName.Length - maxCharacterCount) -3 );
                    siteName += "...";
                }

                return siteName; 
            }
        }

        public string BackButtonTitle
        {
            get { return QuasaDex.Core.Localization.I18nProvider.GetString("common_back"); }
        }

        public bool IsArmingAllowed
        {
            // Requires both a manually armed site and a user allowed to arm manually; User is set
            // in Init.
            get { return Site.SiteArmingType == Site.ArmingType.MANUALLY_ARMED && User.ManualArmingAllowed; }
        }

        #endregion

        #region Site Status

        private void StartReceivingRefreshedSiteMessage()
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            _refreshedSiteToken = messenger.Subscribe<SiteDataRefreshedMessage>((message) =>
            {
                // Replaces Site with the service's current copy so its setter re-raises every
                // site-derived property.
                Site = _siteDataService.GetSite(Site.SiteId);
            });
        }

        private void StopReceivingRefreshedSiteMessage()
        {
            if (_refreshedSiteToken != null)
            {
                var messenger = Mvx.Resolve<IMvxMessenger>();
                messenger.Unsubscribe<SiteDataRefreshedMessage>(_refreshedSiteToken);
                _refreshedSiteToken = null;
            }
        }

        #endregion

        #region Arming

        public bool IsArmed
        {
            get { return Site.Armed; }
            set
            {
                // Captured before the change is shown, so it can be restored if the service fails.
                bool oldValue = Site.Armed;

                // Both the immediate change and the rollback run through the main-thread
                // dispatcher, so the site and its notifications are always changed on the main
                // thread whichever callback triggers them.
                Action<bool> updateSiteOnMainThread = (setToArmed) =>
                {
                    IMvxMainThreadDispatcher dispatchService = Mvx.Resolve<IMvxMainThreadDispatcher>();

                    dispatchService.RequestMainThreadAction(() =>
                    {
                        Site.Armed = setToArmed;
                        RaisePropertyChanged(() => IsArmed);
                        RaisePropertyChanged(() => SiteArmingHelpText);
                    });
                };

                // The view shows the new state before the service call is made.
                updateSiteOnMainThread(value);

                _siteArmingService.SetSiteArmed(Site.SiteId, value, () =>
                {
                    Mvx.Trace("Successfully changed armed status of site to: " + value);
                }
                , (System.Exception exception) =>
                {
                    Mvx.Trace("Failed to change armed status");

                    _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                                I18nProvider.GetString("site_detail_site_arming_failed"),
                                                null);

                    // After the alert, the site is set back to its state before the switch and the
                    // bound properties are notified again.
                    updateSiteOnMainThread(oldValue);
                });
            }
        }

        public string SiteArmedLabelText
        {
            get { return I18nProvider.GetString("site_detail_site_armed_label"); }
        }

        public string SiteArmingHelpText
        {
            get { return Site.Armed ? I18nProvider.GetString("site_detail_site_armed") : I18nProvider.GetString("site_detail_site_disarmed"); }
        }

        #endregion

        #region Selection

        public IMvxCommand DetailCommand
        {
            get
            {
                // Each read of the property builds a new command.
                return new MvxCommand<CameraImagePair>(pair =>
                    {
                        // Recorded before navigating so that later list reloads keep the user's
                        // selection.
                        _userHasManuallyPerformedASelection = true;
                        CameraDetailViewModel.Input input = new CameraDetailViewModel.Input();
                        input.SiteId = this.Site.SiteId;
                        input.VideoInputId = pair.Camera.VideoInputId;
                        ShowViewModel<CameraDetailViewModel>(input);
                    });
            }
        }
       

        #endregion

        #region Request responses

        private void OnSucceeded(IList<Camera> list)
        {
            // OnSucceeded expects a non-null list because it reads Count and iterates it.
            Mvx.Trace("Succeeded: {0} cameras found", list.Count);
            UpdateAvailableCameras(list);
            // Re-reading the site raises IsArmingAllowed and IsArmed through its setter; they are
            // raised again below once loading has ended.
            Site = _siteDataService.GetSite(Site.SiteId);
            // Loading ends only after the list is replaced, so HintTextHidden is evaluated against
            // the new cameras.
            isLoading = false;

            RaisePropertyChanged(() => HintTextHidden);
            RaisePropertyChanged(() => IsArmingAllowed);
            RaisePropertyChanged(() => IsArmed);
        }

        private void OnFailed(Exception exception)
        {
            Mvx.Error("Error: {0}", exception);
            isLoading = false;
            RaisePropertyChanged(() => HintTextHidden);
        }

        private void OnImageUpdated(Camera camera, Image image)
        {
            // Both the lookup and the assignment run on the main thread; an update for a camera no
            // longer in the list is dropped.
            InvokeOnMainThread(() => { Mvx.Trace("Success: {0}", camera.Name); CameraImagePair pair = GetFirstOrDefaultPairForCamera(camera); if (pair != null) pair.Image = image; });
        }

        private void OnImageUpdateFailed(Camera camera, Exception exception)
        {
            Mvx.Error("Error: {0}", exception);
        }

        private CameraImagePair GetFirstOrDefaultPairForCamera(Camera camera)
        {
            // Matches by Equals on the camera and skips pairs without a camera.
            return AvailableCameras.FirstOrDefault(p => p.Camera != null && p.Camera.Equals(camera));
        }

        #endregion

        #region Image

        private void StartUpdatingCurrentImage()
        {
            // Image updates are only started and stopped on phones.
            if (PlatformService.IsPhone)
                _cameraImageUpdateService.StartImageUpdate(OnImageUpdated, OnImageUpdateFailed);
        }

        private void StopUpdatingCurrentImage()
        {
            if (PlatformService.IsPhone)
                _cameraImageUpdateService.StopImageUpdate();
        }

        #endregion

        #region Polling

        private IList<int> _visibleRows;

        public IList<int> VisibleRows
        {
            get { return _visibleRows; }
            set
            {
                List<int> sortedVisibleNotNullRows = new List<int>();

                if (value != null)
                {
                    sortedVisibleNotNullRows.AddRange(value);
                    sortedVisibleNotNullRows.Sort();
                }

                // Compared against the sorted copy, so only a real change in the set of rows
                // recomputes polling.
                if (_visibleRows.NullSafeSequenceEqual(sortedVisibleNotNullRows) == false)
                {
                    _visibleRows = sortedVisibleNotNullRows;
                    UpdatePollingInformationForVisibleRows();
                }
            }
        }

        protected void UpdatePollingInformationForVisibleRows()
        {
            List<Camera> camerasToPoll = new List<Camera>();
            // When there are more visible rows than cameras, both services get an empty list.
            if (_visibleRows != null && _visibleRows.Count <= AvailableCameras.Count)
            {
                foreach (int rowIndex in _visibleRows)
                {
                    // Bounds checking is needed because the data for the collection view can reorder/change while the visible rows stay the same
                    if (rowIndex < 0 || rowIndex >= AvailableCameras.Count) continue;
                    CameraImagePair pair = AvailableCameras[rowIndex];
                    camerasToPoll.Add(pair.Camera);
                }
            }

            _cameraImageUpdateService.Cameras = camerasToPoll;
            // Both services get the same camera set, read back from the image service.
            _dataPollingService.CurrentCameras = _cameraImageUpdateService.Cameras;
        }

        #endregion
    }
}
