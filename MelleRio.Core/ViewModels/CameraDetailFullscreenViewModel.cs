/*
 * Shows one site's cameras as fullscreen, zoomable pages, and keeps a list of images that lines up
 * index for index with the list of cameras. Init loads the site and its cameras and picks the
 * starting page. Selecting a page sets CurrentCamera, which narrows image updates and polling to
 * that one camera and refreshes the title, the navigation buttons and the status indicators. While
 * the view is visible, camera refresh messages rebuild both lists, and image updates replace one
 * page's image with a copy that keeps its zoom. Zoom changes on the current page's image flow up
 * through PropertyChanged, and while the user is interacting, both rebuilds and image replacements
 * are skipped.
 */
using System;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using QuasaDex.Core;
using System.Linq;


namespace MelleRio.Core
{
	public class CameraDetailFullscreenViewModel : MelleRioViewModel
    {
		#region Classes

		/// <summary>
		/// Navigation parameters: SiteId selects the site and VideoInputId selects the camera shown
		/// first.
		/// </summary>
		public class Input
		{	
			public Input ()
			{
			}

			public string SiteId { get; set; }
			public string VideoInputId { get; set; }
		}

		#endregion

		#region Contructors

		public CameraDetailFullscreenViewModel(ICameraDataService cameraDataService, 
		                           ICameraImageUpdateService cameraImageUpdateService,
		                           IDataPollingService dataPollingService,
		                           IDiskUsageAwareCameraRollService cameraRollHelperService,
		                           ISiteDataService siteDataService,
		                           IQualityService qualityService)
		{
			_cameraDataService = cameraDataService;
			_cameraImageUpdateService = cameraImageUpdateService;
			_dataPollingService = dataPollingService;
			_cameraRollHelperService = cameraRollHelperService;
			_siteDataService = siteDataService;
			_qualityService = qualityService;
		}
		#endregion

		#region Methods (public)

		/// <summary>
		/// If SiteId is null or no site matches, nothing is loaded and _currentSite stays null.
		/// </summary>
		public void Init(Input input)
		{
			if (input.SiteId != null)
			{
				_currentSite = _siteDataService.GetSite (input.SiteId);

				if (_currentSite != null)
				{
					IList<Camera> cameras = _cameraDataService.GetCamerasForSite (_currentSite);
					UpdateCameras (cameras, input.VideoInputId);
				}
			}
		}
		
		/// <summary>
		/// Appear and disappear each start or stop both the refresh subscription and the image
		/// updates, so the two must stay paired.
		/// </summary>
		public override void OnViewModelWillAppear ()
		{
			base.OnViewModelWillAppear ();
			StartMonitoringCameraDataUpdatedMessage ();
			StartUpdatingCurrentImage ();
		}

		public override void OnViewModelWillDisappear ()
		{
			base.OnViewModelWillDisappear ();
			StopMonitoringCameraDataUpdatedMessage ();
			StopUpdatingCurrentImage ();
		}

		#endregion

		#region Methods (Protected)
		
		/// <summary>
		/// Only image updates are restarted here; the refresh message subscription stays as it is
		/// across background and foreground.
		/// </summary>
		protected override void OnApplicationWillEnterForegroundMessage(ApplicationWillEnterForegroundMessage message)
		{
			base.OnApplicationWillEnterForegroundMessage(message);
			StartUpdatingCurrentImage ();
		}
		
		protected override void OnApplicationDidEnterBackgroundMessage(ApplicationDidEnterBackgroundMessage message)
		{
			base.OnApplicationDidEnterBackgroundMessage(message);
			StopUpdatingCurrentImage ();
		}

		#endregion

		#region Methods (private)

		/// <summary>
		/// Returns early while the user pinches or pans, so the page under their fingers is not
		/// replaced mid-gesture.
		/// </summary>
		private void UpdateCameras(IList<Camera> cameras, string videoInputId)
		{			
			if (IsInteracting)
			{
				return;
			}

			_cameras = cameras;

			RaisePropertyChanged (() => NavigationButtonLeftHidden);
			RaisePropertyChanged (() => NavigationButtonRightHidden);

			if (_cameras != null) {
				IList<Image> images = new List<Image> ();

				foreach (Camera camera in _cameras)
				{
					Image image = _cameraImageUpdateService.RequestLastImage (camera);
					// A camera without an image still gets an empty ZoomedImage, so
					// CameraImages[i] always belongs to _cameras[i]; CurrentPage and
					// OnImageUpdated rely on this alignment.
					ZoomedImage zoomedImage = image != null ? new ZoomedImage (image) : new ZoomedImage ();
					images.Add (zoomedImage);

					// The previous wrapper is found through the Image's equality, so a refresh
					// that returns the same image keeps its zoom and zoom state.
					if (image != null && CameraImages != null && CameraImages.Contains (image))
					{
						ZoomedImage oldImage = CameraImages [CameraImages.IndexOf (image)] as ZoomedImage;
						zoomedImage.IsZoomed = oldImage.IsZoomed;
						zoomedImage.ZoomState = oldImage.ZoomState;
					}

					zoomedImage.PropertyChanged += OnZoomedImagePropertyChanged;
				}

				// The setter detaches handlers from the old list before this list replaces it.
				CameraImages = images;
			}


			// Runs after CameraImages is replaced, so the indicators read the new list. For
			// example, if the camera is at index 2, CurrentPage becomes 2. If the camera is not
			// found, IndexOf gives -1 and the CurrentPage setter ignores it.
			CurrentCamera = _cameraDataService.GetCameraForSiteAndVideoInputId (_currentSite, videoInputId);

			if (_cameras != null && CurrentCamera != null) {
				CurrentPage = _cameras.IndexOf (CurrentCamera);
			}
		}

		/// <summary>
		/// Every entry is cast to ZoomedImage, so the list is expected to hold only ZoomedImage
		/// instances.
		/// </summary>
		private void UnregisterAllImagePropertyChangedSubscriptions()
		{
			if (CameraImages != null)
			{
				foreach (Image image in CameraImages)
				{
					ZoomedImage zoomedImage = image as ZoomedImage;
					zoomedImage.PropertyChanged -= OnZoomedImagePropertyChanged;
				}
			}
		}

		/// <summary>
		/// Changes on images other than the current page are ignored, so only the visible page
		/// drives IsZoomed and IsInteracting.
		/// </summary>
		private void OnZoomedImagePropertyChanged(object sender, EventArgs args)
		{
			ZoomedImage zoomedImage = sender as ZoomedImage;
			int index = CameraImages.IndexOf (zoomedImage);

			if (index == CurrentPage)
			{
				IsZoomed = zoomedImage.IsZoomed;
				IsInteracting = zoomedImage.IsInteracting;
			}
		}

		/// <summary>
		/// Passes the current camera's VideoInputId so the same camera stays selected after the
		/// refresh, if it still exists.
		/// </summary>
		private void OnCameraDataUpdated(MvxMessage cameraDataUpdated)
		{
			IList<Camera> cameras = _cameraDataService.GetCamerasForSite (_currentSite);
			UpdateCameras (cameras, CurrentCamera != null ? CurrentCamera.VideoInputId : null);
		}

		/// <summary>
		/// Called by the image update service; the work is moved to the main thread before it
		/// touches bound properties.
		/// </summary>
		private void OnImageUpdated(Camera camera, Image image)
		{	
			if (IsInteracting)
			{
				return;
			}
			
			InvokeOnMainThread (() => {
				
				// The camera is matched by VideoInputId, not by reference, to find its index in
				// _cameras.
				Camera currentCamera = _cameras.FirstOrDefault(cam => cam.VideoInputId != null && cam.VideoInputId.Equals(camera.VideoInputId));
				int index = _cameras.IndexOf(currentCamera);

				// The bound check skips updates for cameras that have no slot in CameraImages.
				if (index != -1 && index < CameraImages.Count) {
					// A new list is assigned instead of editing in place, so the CameraImages
					// setter raises change notification and re-detaches the handlers.
					IList<Image> copiedList = new List<Image> (CameraImages);
					ZoomedImage oldImage = copiedList [index] as ZoomedImage;
					ZoomedImage zoomedImage = new ZoomedImage (image);
					zoomedImage.IsZoomed = oldImage.IsZoomed;
					zoomedImage.ZoomState = oldImage.ZoomState;
					zoomedImage.PropertyChanged += OnZoomedImagePropertyChanged;
					copiedList [index] = zoomedImage;
					CameraImages = copiedList;
				}

				UpdateScreenshotButton ();
				UpdateLoadingIndicator ();
            });
		}
		
		private void OnImageUpdateFailed(Camera camera, Exception exception)
		{
			Mvx.Error("Error: {0}", exception);
		}

		#endregion

		#region Properties (private)
		
        private readonly ICameraDataService _cameraDataService;
		private readonly ICameraImageUpdateService _cameraImageUpdateService;
		private readonly IDataPollingService _dataPollingService;
		private readonly IDiskUsageAwareCameraRollService _cameraRollHelperService;
		private readonly IQualityService _qualityService;
		private readonly ISiteDataService _siteDataService;
		private MvxSubscriptionToken _cameraDataUpdatedToken;

		/// <summary>
		/// Index-aligned with _cameraImages; both are replaced together in UpdateCameras.
		/// </summary>
		private IList<Camera> _cameras;
		private IList<Image> _cameraImages;
		
		private Site _currentSite;
		private Camera _currentCamera;
		private float _currentZoom;
		private bool _isZoomed;
		private bool _isInteracting;
		private bool _overlayHidden;
		private int _currentPage;
        private bool _screenshotButtonEnabled;

		/// <summary>
		/// The indicators start hidden until the first camera selection recomputes them.
		/// </summary>
		private bool _loadingIndicatorHidden = true;
		private bool _disconnectedIndicatorHidden = true;
		private bool _highPriorityIndicatorHidden = true;

		#endregion

		#region Properties (public)

		public float CurrentZoom
		{
			get 
			{
				return _currentZoom;
			}
			
			set 
			{
				// Zoom is forwarded to the quality service before it is stored locally.
				_qualityService.CurrentZoom = value;
				_currentZoom = value;
			}
		}

		public bool IsInteracting
		{
			get
			{
				return _isInteracting;
			}

			set
			{
				if (_isInteracting != value)
				{
					_isInteracting = value;
					RaisePropertyChanged (() => IsInteracting);
				}
			}
		}

		public bool IsZoomed
		{
			get 
			{
				return _isZoomed;
			}
			set
			{
				if (_isZoomed != value)
				{
					_isZoomed = value;
					RaisePropertyChanged (() => IsZoomed);
				}
			}
		}

		public IList<Image> CameraImages
		{
			get 
			{
				return _cameraImages;
			}

			set 
			{
				UnregisterAllImagePropertyChangedSubscriptions ();
				_cameraImages = value;
				RaisePropertyChanged (() => CameraImages);
			}
		}

		public Quality Quality
		{
			get 
			{
				// Read straight from the quality service; assignments are ignored.
				return _qualityService.Quality;
			}
			
			set 
			{
			}
		}					
		
		public bool NavigationButtonLeftHidden
		{
			get
			{
				// Hidden with fewer than two cameras, with the overlay hidden, with no current
				// camera, or on the first camera. For example, with three cameras on page 0, the
				// left button is hidden and the right is shown.
				return _cameras == null || _cameras.Count < 2 || (_cameras.Count >= 2 && OverlayHidden) || CurrentCamera == null || CurrentCamera.Equals(_cameras.FirstOrDefault());
			}
		}

		public bool NavigationButtonRightHidden
		{
			get
			{
				return _cameras == null || _cameras.Count < 2 || (_cameras.Count >= 2 && OverlayHidden) || CurrentCamera == null || CurrentCamera.Equals(_cameras.LastOrDefault());
			}
		}

        public bool ScreenshotButtonEnabled
        {
            set
            {
                _screenshotButtonEnabled = value;
                RaisePropertyChanged(() => ScreenshotButtonEnabled);
            }
            get
            {
                return _screenshotButtonEnabled;
            }
        }

		public Camera CurrentCamera
		{
			get 
			{
				return _currentCamera;
			}
			
			set 
			{	
				// A null value clears only the selection; the service camera lists keep their
				// previous camera.
				_currentCamera = value;

				if (value != null) {
					// Image updates and polling are narrowed to this single camera, and both
					// services share the same list instance.
					_cameraImageUpdateService.Cameras = new List<Camera> { value };
					_dataPollingService.CurrentCameras = _cameraImageUpdateService.Cameras;
				}

				RaisePropertyChanged (() => CurrentCamera);
				RaisePropertyChanged (() => Title);
				RaisePropertyChanged (() => Subtitle);
				RaisePropertyChanged (() => NavigationButtonLeftHidden);
				RaisePropertyChanged (() => NavigationButtonRightHidden);

				UpdateCameraStatusIndicators ();
			}
		}

		public bool OverlayHidden
		{
			get
			{
				return _overlayHidden;
			}
		
			set 
			{
				_overlayHidden = value;
				RaisePropertyChanged (() => OverlayHidden);
				RaisePropertyChanged (() => NavigationButtonLeftHidden);
				RaisePropertyChanged (() => NavigationButtonRightHidden);
			}
		}	

		public int CurrentPage
		{
			get
			{
				return _currentPage;
			}
		
			set 
			{	
				// Values out of range are ignored silently, so Next on the last page and Previous
				// on the first do nothing. This reads _cameras.Count, so cameras must be loaded
				// first.
				if (value >= 0 && value < _cameras.Count)
				{
					_currentPage = value;

					// Zoom is reset on every page except the new one, so leaving a page drops its
					// zoom.
					for (int i = 0; i < CameraImages.Count; i++)
					{
						if (i != _currentPage)
						{
							ZoomedImage zoomedImage = CameraImages[i] as ZoomedImage;
							zoomedImage.ResetZoomState();
						}
					}

					RaisePropertyChanged (() => CurrentPage);

					// CurrentCamera is set after the page changes, so the indicators it refreshes
					// read the new page.
					CurrentCamera = _cameras[value];
                    UpdateScreenshotButton();
					UpdateLoadingIndicator ();
				}
			}
		}	

		public string Title
		{
			get
			{
                return CurrentCamera != null ? CurrentCamera.Name : null;
            }
		}	

		public string Subtitle
		{
			get
			{
                return _currentSite.Name;
            }
		}
					
		#endregion

		#region Status Properties
		
		public bool LoadingIndicatorHidden
		{
			get 
			{
				return _loadingIndicatorHidden;
			} 
			set 
			{	
				_loadingIndicatorHidden = value;
				RaisePropertyChanged (() => LoadingIndicatorHidden);
			} 
		}
		
		public bool DisconnectedIndicatorHidden
		{
			get 
			{
				return _disconnectedIndicatorHidden;
			} 
			set 
			{
				_disconnectedIndicatorHidden = value;
				RaisePropertyChanged (() => DisconnectedIndicatorHidden);
			} 
		}

		public bool HighPriorityIndicatorHidden
		{
			get 
			{
				return _highPriorityIndicatorHidden;
			} 
			set 
			{
				_highPriorityIndicatorHidden = value;
				RaisePropertyChanged (() => HighPriorityIndicatorHidden);
			} 
		}

		private void UpdateCameraStatusIndicators()
		{
			UpdateLoadingIndicator ();
			UpdateDisconnectedIndicator ();
			UpdateHighPriorityIndicator ();
		}

		private void UpdateLoadingIndicator ()
		{
			// The guard avoids indexing past CameraImages when the lists are not built yet.
			if (CameraImages != null && CurrentPage < CameraImages.Count)
			{

                Image image = CameraImages [CurrentPage];
				// Loading is shown only while the current camera is connected and its image, or
				// the image's FileUrl, is still missing.
				LoadingIndicatorHidden = !(CurrentCamera != null && CurrentCamera.Connected && (image == null || image.FileUrl == null));
			}
		}

		private void UpdateDisconnectedIndicator ()
		{
			DisconnectedIndicatorHidden = CurrentCamera == null || CurrentCamera.Connected;
		}

		private void UpdateHighPriorityIndicator ()
		{
			// Shown only for a connected camera that has an active high-priority connection.
			HighPriorityIndicatorHidden = !(CurrentCamera != null && CurrentCamera.Connected && CurrentCamera.HighPriorityConnectionActive);
		}
		
		#endregion

		#region Methods

		private void StartMonitoringCameraDataUpdatedMessage()
		{
			var messenger = Mvx.Resolve<IMvxMessenger> ();
			// Keeps the token so the subscription can be removed on disappear.
			_cameraDataUpdatedToken = messenger.Subscribe<Core.CameraDataRefreshedMessage> (OnCameraDataUpdated);
		}
		
		private void StopMonitoringCameraDataUpdatedMessage()
		{
			if (_cameraDataUpdatedToken != null)
			{
				var messenger = Mvx.Resolve<IMvxMessenger> ();
				messenger.Unsubscribe<Core.CameraDataRefreshedMessage> (_cameraDataUpdatedToken);
				_cameraDataUpdatedToken = null;	
			}
		}

		private void StartUpdatingCurrentImage()
		{
			// The third argument is passed as null.
			_cameraImageUpdateService.StartImageUpdate ((camera, image) => OnImageUpdated (camera, image), (camera, exception) => OnImageUpdateFailed (camera, exception), null);
		}
		
		private void StopUpdatingCurrentImage ()
		{
			_cameraImageUpdateService.StopImageUpdate ();
		}

        private void UpdateScreenshotButton ()
        {
            // Indexes CameraImages without a check, so CurrentPage must be a valid index when this
            // is called.
            Image image = CameraImages [CurrentPage];
            ScreenshotButtonEnabled = image != null && image.FileUrl != null;
        } 
 
		public IMvxCommand PageChangedCommand
		{
			get 
			{
				// Negative pages pass the check here but are rejected by the CurrentPage setter. A
				// valid page sets CurrentCamera twice, once through the setter and once directly.
				return new MvxCommand<int>((page) => 
					{	
						if (_cameras != null && page < _cameras.Count)
						{
							CurrentPage = page;
							CurrentCamera = _cameras[page];
						}
					});
			}
		}
		
		public IMvxCommand ToggleOverlayCommand
		{
			get 
			{
				return new MvxCommand(() => {
						OverlayHidden = !OverlayHidden;
					});
			}
		}
		
		public IMvxCommand CloseCommand
		{
			get 
			{
				return new MvxCommand(() => 
					{
						Close(this);
					});
			}
		}

		public IMvxCommand NavigationCommandNextPage
		{
			get 
			{
				return new MvxCommand(() => {
						// Reads the page, adds one and writes it back; the setter ignores a value
						// past the last camera.
						++CurrentPage;
				});
			}
		}
		
		public IMvxCommand NavigationCommandPreviousPage
		{
			get 
			{
				return new MvxCommand(() => {
						--CurrentPage;
				});
			}
		}
		
		public IMvxCommand SaveCurrentImageToCameraCommand
		{
			get
			{
				return new MvxCommand(() => {
                    // Saves whatever image is on the current page, which can be an empty
                    // placeholder.
                    _cameraRollHelperService.SaveImageToCameraRoll(CameraImages[CurrentPage], null);
				});
			}
		}

		#endregion
	}
}
