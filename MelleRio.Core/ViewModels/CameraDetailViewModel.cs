/*
 * Drives a detail screen for one camera. Init resolves the site and camera from the navigation
 * input and shows the camera's last known image. While the screen is visible, it listens for
 * camera-data refreshes and save-to-camera-roll requests and runs periodic image updates;
 * disappearing or going to the background stops the updates. Assigning CurrentCamera points the
 * image update and polling services at that single camera. Each new camera or image recomputes the
 * loading, disconnected and high-priority indicators. The screenshot button's enabled state is
 * broadcast as a SitesViewModel message whenever the image changes.
 */
using System;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore;
using QuasaDex.Core;

namespace MelleRio.Core
{
    public class CameraDetailViewModel
		: MelleRioViewModel
    {
		/// <summary>
		/// Navigation parameters. Unless both ids are non-null, Init only stores them and loads
		/// nothing.
		/// </summary>
		public class Input
		{
			public string SiteId { get; set; }
			public string VideoInputId { get; set; }
		}

		private readonly ICameraDataService _cameraDataService;
		private readonly ICameraImageUpdateService _cameraImageUpdateService;
		private readonly IDataPollingService _dataPollingService;
		private readonly IDiskUsageAwareCameraRollService _cameraRollHelperService;
		private readonly ISiteDataService _siteDataService;

		private MvxSubscriptionToken _cameraDataUpdatedToken;
		private MvxSubscriptionToken _saveCurrentImageToCameraRollToken;

		private string _siteId;
		private string _videoInputId;

		private Image _currentImage;
		private Camera _currentCamera;
		public Site _currentSite;

        public CameraDetailViewModel(ICameraDataService cameraDataService,
			ICameraImageUpdateService cameraImageUpdateService, 
			IDataPollingService dataPollingService,
			IDiskUsageAwareCameraRollService cameraRollHelperService,
			ISiteDataService siteDataService)
        {
			_cameraDataService = cameraDataService;
			_cameraImageUpdateService = cameraImageUpdateService;
			_dataPollingService = dataPollingService;
			_cameraRollHelperService = cameraRollHelperService;
			_siteDataService = siteDataService;
        }

		/// <summary>
		/// If the camera lookup returns null, site, camera and image all stay null, which leaves
		/// every indicator hidden and the screenshot button disabled.
		/// </summary>
		public void Init(Input input)
		{
			_siteId = input.SiteId;
			_videoInputId = input.VideoInputId;

			if (_siteId != null && _videoInputId != null)
			{
				var site = _siteDataService.GetSite(_siteId);
				var camera = _cameraDataService.GetCameraForSiteAndVideoInputId(site, _videoInputId);

				if (camera != null)
				{
					// CurrentSite must be set, because OnCameraDataUpdated later re-resolves the
					// camera from CurrentSite. The camera is assigned before the image so the
					// image setter's indicator recalculation sees it.
					CurrentSite = site;
					CurrentCamera = camera;
					CurrentImage = _cameraImageUpdateService.RequestLastImage(camera);
				}
			}
		}
			
		/// <summary>
		/// Publishes the initial enabled state, which is true only if Init found a last image.
		/// </summary>
		public override void Start()
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			messenger.Publish(new SitesViewModel.SetScreenshotButtonEnabledMessage(this, ScreenshotButtonEnabled));
		}

		public override void OnViewModelWillAppear()
		{
			// Each subscription made here is released in OnViewModelWillDisappear. The Stop
			// methods null their tokens, so repeated appear and disappear cycles stay balanced.
			base.OnViewModelWillAppear();
			StartMonitoringCameraDataUpdatedMessage();
			StartMonitoringSaveCurrentImageMessage();
			StartUpdatingCurrentImage();
		}

		public override void OnViewModelWillDisappear()
		{
			base.OnViewModelWillDisappear();
			StopMonitoringCameraDataUpdatedMessage();
			StopMonitoringSaveCurrentImageMessage();
			StopUpdatingCurrentImage();
		}

		protected override void OnApplicationWillEnterForegroundMessage(ApplicationWillEnterForegroundMessage message)
		{
			base.OnApplicationWillEnterForegroundMessage(message);
			// Only image updates are restarted here, because backgrounding stops only the updates
			// and leaves the message subscriptions in place.
			StartUpdatingCurrentImage();
		}

		protected override void OnApplicationDidEnterBackgroundMessage(ApplicationDidEnterBackgroundMessage message)
		{
			base.OnApplicationDidEnterBackgroundMessage(message);
			StopUpdatingCurrentImage();
		}

		/// <summary>
		/// A new command is built on every get. The save request is published only on phones, and
		/// this view model handles it through its own subscription while visible.
		/// </summary>
		public IMvxCommand ScreenshotCommand { get
			{
				return new MvxCommand(() =>
				{
					if (PlatformService.IsPhone)
					{
						var messenger = Mvx.Resolve<IMvxMessenger>();
						messenger.Publish(new SitesViewModel.SaveCurrentImageToCameraRollMessage(this));
					}
				});
			} }

		public Image CurrentImage 
		{
			get
			{ 
				return _currentImage; 
			}
			// Besides storing the image, the setter re-evaluates ScreenshotButtonEnabled,
			// recomputes the indicators and broadcasts the new enabled state. For example,
			// assigning null disables the button and, for a connected camera, shows the loading
			// indicator.
			set
			{
				_currentImage = value;
				RaisePropertyChanged(() => CurrentImage);
				RaisePropertyChanged(() => ScreenshotButtonEnabled);
				UpdateCameraStatusIndicators();
				var messenger = Mvx.Resolve<IMvxMessenger>();
				messenger.Publish(new SitesViewModel.SetScreenshotButtonEnabledMessage(this, ScreenshotButtonEnabled));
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
				_currentCamera = value;
				if (_currentCamera != null)
				{
					// The update service gets a one-element list, and the same list instance is
					// handed to the polling service. A null camera leaves both services with their
					// previous cameras.
					_cameraImageUpdateService.Cameras = new System.Collections.Generic.List<Camera>{ _currentCamera };
					_dataPollingService.CurrentCameras = _cameraImageUpdateService.Cameras;
				}
				RaisePropertyChanged(() => CurrentCamera);
				UpdateCameraStatusIndicators();
			}
		}

		public Site CurrentSite 
		{ 
			get
			{ 
				return _currentSite; 
			}
			set
			{
				_currentSite = value;
				RaisePropertyChanged(()=>CurrentSite);
			}
		}

		public bool ScreenshotButtonEnabled 
		{			
			get { return CurrentImage != null; }
		}

		private bool _loadingIndicatorHidden = true;
		public bool LoadingIndicatorHidden 
		{ 
			get { return _loadingIndicatorHidden; }
			set
			{ 
				_loadingIndicatorHidden = value; 
				RaisePropertyChanged(() => LoadingIndicatorHidden);
				RaisePropertyChanged(() => ImageDownloadInProgress);
			}
		}

		public bool ImageDownloadInProgress { get { return !LoadingIndicatorHidden; } }

		private bool _disconnectedIndicatorHidden = true;
		public bool DisconnectedIndicatorHidden 
		{
			get { return _disconnectedIndicatorHidden; } 
			set
			{ 
				_disconnectedIndicatorHidden = value; 
				RaisePropertyChanged(() => DisconnectedIndicatorHidden);
			}
		}

		private bool _highPriorityIndicatorHidden = true;
		public bool HighPriorityIndicatorHidden 
		{ 
			get { return _highPriorityIndicatorHidden; }
			set
			{ 
				_highPriorityIndicatorHidden = value; 
				RaisePropertyChanged(() => HighPriorityIndicatorHidden);
			}
		}


		public string BackButtonTitle 
		{
			get 
			{ 
				return QuasaDex.Core.Localization.I18nProvider.GetString("common_back"); 
			}
		}

		private void UpdateCameraStatusIndicators()
		{
			UpdateLoadingIndicator();
			UpdateDisconnectedIndicator();
			UpdateHighPriorityIndicator();
		}

		private void UpdateLoadingIndicator()
		{
			// The loading indicator is visible only while a connected camera has no image yet. For
			// a connected camera with a null image, this evaluates to false, meaning shown.
			LoadingIndicatorHidden = CurrentCamera == null || !CurrentCamera.Connected || CurrentImage != null;
		}

		private void UpdateDisconnectedIndicator()
		{
			// The disconnected indicator is visible only for a known camera that reports itself
			// not connected, so it never shows together with the loading indicator.
			DisconnectedIndicatorHidden = CurrentCamera == null || CurrentCamera.Connected;
		}

		private void UpdateHighPriorityIndicator()
		{
			// The high-priority indicator is visible only when the camera is connected and its
			// high-priority connection is active.
			HighPriorityIndicatorHidden = CurrentCamera == null || !CurrentCamera.Connected || !CurrentCamera.HighPriorityConnectionActive;
		}

		private void OnImageUpdated(Camera camera, Image image)
		{
			// The setter is marshalled onto the main thread. Clearing the image first forces a
			// full change cycle even if the same image instance arrives again, although it briefly
			// broadcasts a disabled button and recomputes the indicators for the empty state.
			InvokeOnMainThread(() =>
			{
				CurrentImage = null;
				CurrentImage = image;
			});
		}

		private void OnImageUpdateFailed(Camera camera, Exception exception)
		{
			Mvx.Error("Error: {0}", exception);
		}

		private void OnCameraDataUpdated(CameraDataRefreshedMessage cameraDataUpdated)
		{
			// Re-resolves the camera from refreshed data so that Connected and
			// HighPriorityConnectionActive drive the indicators. A null result hides all
			// indicators.
			CurrentCamera = _cameraDataService.GetCameraForSiteAndVideoInputId(CurrentSite, _videoInputId);
		}

		private void OnSaveCurrentImageToCameraRoll(SitesViewModel.SaveCurrentImageToCameraRollMessage message)
		{
			// The null argument means no completion callback is supplied.
			_cameraRollHelperService.SaveImageToCameraRoll(CurrentImage, null);
		}


		#region Messaging
		private void StartMonitoringCameraDataUpdatedMessage()
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			_cameraDataUpdatedToken = messenger.Subscribe<CameraDataRefreshedMessage>(OnCameraDataUpdated);
		}

		private void StopMonitoringCameraDataUpdatedMessage()
		{
			if (_cameraDataUpdatedToken != null)
			{
				var messenger = Mvx.Resolve<IMvxMessenger>();
				messenger.Unsubscribe<CameraDataRefreshedMessage>(_cameraDataUpdatedToken);

				_cameraDataUpdatedToken = null;
			}
		}

		private void StartMonitoringSaveCurrentImageMessage()
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			_saveCurrentImageToCameraRollToken = messenger.Subscribe<SitesViewModel.SaveCurrentImageToCameraRollMessage>(OnSaveCurrentImageToCameraRoll);
		}

		private void StopMonitoringSaveCurrentImageMessage()
		{
			if (_saveCurrentImageToCameraRollToken != null)
			{
				var messenger = Mvx.Resolve<IMvxMessenger>();
				messenger.Unsubscribe<SitesViewModel.SaveCurrentImageToCameraRollMessage>(_saveCurrentImageToCameraRollToken);

				_saveCurrentImageToCameraRollToken = null;
			}
		}
		#endregion

		private void StartUpdatingCurrentImage()
		{
			// Updates run for whatever camera list the CurrentCamera setter last gave the service.
			// Failures are only logged.
			_cameraImageUpdateService.StartImageUpdate((camera, image) => OnImageUpdated(camera, image), (camera, exception) => OnImageUpdateFailed(camera, exception), null);
		}

		private void StopUpdatingCurrentImage()
		{
			_cameraImageUpdateService.StopImageUpdate();
		}

		public IMvxCommand FullscreenCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					// Navigation happens only when Init received both ids.
					if (_siteId != null && _videoInputId != null)
					{
						var fullscreenInput = new CameraDetailFullscreenViewModel.Input { SiteId = _siteId, VideoInputId = _videoInputId };
						ShowViewModel<CameraDetailFullscreenViewModel>(fullscreenInput);
					}
				});
			} 
		}
	}
}
