/*
 * Drives the detail screen for one alarm event. Init loads the event by alarm id on the main
 * thread. Start shows the last live image from the alarm's camera, refreshes that site's cameras
 * in the background, and downloads the event snapshot. While visible, it subscribes to
 * camera-refresh, save and event-refresh messages and streams live images; disappearing or
 * backgrounding stops the stream. The Item setter derives the visibility flags. ScreenshotImage
 * and IsDownloadingVideo together decide ScreenshotButtonEnabled, which is broadcast as an
 * EventViewModel message. Saving downloads the clip and stores it with the snapshot, or stores the
 * snapshot alone.
 */
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using QuasaDex.Core;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;

namespace MelleRio.Core
{
    public class EventDetailViewModel
        : MelleRioViewModel
    {
		private readonly ICameraDataService _cameraDataService;
		private readonly ICameraImageUpdateService _cameraImageUpdateService;
		private readonly IDownloadService _downloadService;
		private readonly IEventDataService _eventDataService;
		private readonly IDataPollingService _dataPollingService;
		private readonly IDiskUsageAwareCameraRollService _cameraRollHelperService;

        private MvxSubscriptionToken _cameraDataUpdatedToken;
        private MvxSubscriptionToken _saveEventDataToCameraRollToken;
        private MvxSubscriptionToken _refreshedEventToken;

        /// <summary>
        /// This counter is per instance, so it counts Init calls on this object only, and it is
        /// used only for tracing.
        /// </summary>
        private int initCount = 0;

        private EventItem _item;
		private Camera _camera;
		private Image _screenshotImage;

        private Image _liveCameraImage;

        private bool _screenshotOrVideoHidden = false;
        private bool _videoIndicatorHidden = false;
        private bool _liveVideoHidden = false;
		private bool _isDownloadingVideo = false;
		private bool _isUpdatingLiveVideoImage = false;

        public EventDetailViewModel(ICameraDataService cameraDataService, 
							ICameraImageUpdateService cameraImageUpdateService,
							IDownloadService downloadService,
                            IEventDataService eventDataService,
                            IDiskUsageAwareCameraRollService cameraRollHelperService,
				            IDataPollingService dataPollingService
			)
        {
			_cameraDataService = cameraDataService;
			_cameraImageUpdateService = cameraImageUpdateService;
			_downloadService = downloadService;
            _eventDataService = eventDataService;
			_cameraRollHelperService = cameraRollHelperService;
			_dataPollingService = dataPollingService;
        }

        public void Init(string alarmId)
        {
            initCount++;
            Mvx.Trace("Init DetailViewModel shown " + initCount + " times");

			// Start reads Item, so its live image and snapshot loading only happen if this
			// main-thread action has already run by then.
			var dispatcher = Mvx.Resolve<IMvxMainThreadDispatcher>();
			dispatcher.RequestMainThreadAction(()=>
			{
                Item = _eventDataService.GetEvent(alarmId);
            });
        }

		/// <summary>
		/// Does nothing without an event. The live-image work runs only when the alarm names a
		/// video input, while the snapshot download depends only on SnapshotUrl.
		/// </summary>
		public override void Start()
		{
			if (Item != null){
				//refresh the cameras
				if (!string.IsNullOrEmpty(Item.AlarmVideoInputId))
				{
					// The site comes from the event item itself, not from a separate lookup.
					var site = Item.Site;

					//initial image
					UpdateInitialLiveCameraImage(site);

					//refresh the cameras (in the background)
					_cameraDataService.RefreshCamerasForSite(site, (cameras) => 
					{ 
						// After the refresh, the camera is looked up again so that Camera and
						// LiveCameraImage come from the refreshed camera data. A failed refresh is
						// only logged.
						UpdateInitialLiveCameraImage(site);
					},
					(exception) => 
					{
						Mvx.Error("EventDetailViewModel GetCameras exception: " + exception);
					});
				}

				UpdateSnapshotUrl(Item);
			}
		}

		/// <summary>
		/// The Camera setter runs even when the lookup returns null. LiveCameraImage is replaced
		/// only when a camera was found.
		/// </summary>
		private void UpdateInitialLiveCameraImage(Site site)
		{
			this.Camera = _cameraDataService.GetCameraForSiteAndVideoInputId(site, Item.AlarmVideoInputId);
			if (this.Camera != null)
			{
				LiveCameraImage = _cameraImageUpdateService.RequestLastImage(this.Camera);
			}
		}

		private void UpdateSnapshotUrl(EventItem item)
		{
			if (!string.IsNullOrEmpty(item.SnapshotUrl))
			{
				// The alarm id is passed along with the URL. A successful download assigns
				// ScreenshotImage, which also re-broadcasts the screenshot button state.
				_downloadService.LoadImageFileFromUrl(new Uri(item.SnapshotUrl),
					                                  item.AlarmId,
				                                      (image, url) => { ScreenshotImage = image; },
					                                  (exception) => { Mvx.Error("EventDetailViewModel LoadImageFileFromUrl exception: " + exception); });
			}
		}

		public override void OnViewModelWillAppear()
		{
			// Each subscription is undone in OnViewModelWillDisappear. The event-refresh
			// subscription may already have been dropped by OnEventRefreshMessageReceived, in
			// which case its Stop call does nothing.
			base.OnViewModelWillAppear();
			StartMonitoringCameraDataUpdatedMessage();
			StartMonitoringSaveEventDataMessages();
			StartMonitoringRefreshedEventMessage();
			StartUpdatingCurrentImage();
		}

		public override void OnViewModelWillDisappear()
		{
			base.OnViewModelWillDisappear();
			StopMonitoringCameraDataUpdatedMessage();
			StopMonitoringSaveEventDataMessages();
			StopMonitoringRefreshedEventMessage();
			StopUpdatingCurrentImage();
		}

		protected override void OnApplicationWillEnterForegroundMessage(ApplicationWillEnterForegroundMessage message)
		{
			base.OnApplicationWillEnterForegroundMessage(message);
			// Backgrounding stops only the live image stream, so only the stream is restarted
			// here.
			StartUpdatingCurrentImage();
		}

        protected override void OnApplicationDidEnterBackgroundMessage(ApplicationDidEnterBackgroundMessage message)
		{
			base.OnApplicationDidEnterBackgroundMessage(message);
			StopUpdatingCurrentImage();
		}

        /// <summary>
        /// A null item leaves the three visibility flags at their previous values. For an item with
        /// a snapshot but no clip, VideoIndicatorHidden becomes true and ScreenshotOrVideoHidden
        /// false.
        /// </summary>
        public EventItem Item
        {
            get { return _item;  }
            set 
            { 
                _item = value;

                if (_item != null)
                {
                    VideoIndicatorHidden = string.IsNullOrEmpty(_item.ClipUrl);
                    ScreenshotOrVideoHidden = string.IsNullOrEmpty(_item.SnapshotUrl) && string.IsNullOrEmpty(_item.ClipUrl);
                    LiveVideoHidden = string.IsNullOrEmpty(_item.AlarmVideoInputId);
                }
                
                // These properties derive from the item or are shown with it, so bindings are told
                // to re-read them.
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Time);
                RaisePropertyChanged(() => Description);
                RaisePropertyChanged(() => ScreenshotImage);
                RaisePropertyChanged(() => LiveCameraImage);
            }
        }

		public Camera Camera 
		{ 
			get{ return _camera; }
			set
			{ 
				// Unlike the item flags, this setter has no null check, so the services receive a
				// one-element list even when the value is null. The same list instance is shared
				// with the polling service.
				_camera = value; 

				//also update the camera image update service with the relevant camera
				_cameraImageUpdateService.Cameras = new System.Collections.Generic.List<Camera>{ _camera };
				_dataPollingService.CurrentCameras = _cameraImageUpdateService.Cameras;

				RaisePropertyChanged(() => Camera);
            }
		}

        public string Title 
        {
            get
            {
                return 
                    _item == null ? string.Empty : _item.Title; 
            }
        }

        public string Time 
        {
            get
            {
                return 
                    _item == null ? string.Empty : _item.DateAndTime;
            }
        }

        public string Description
        {
            get
            {
                return _item == null ? string.Empty : _item.Description;
            }
        }

        public string EventClipTitleLabel
        {
            get
            {
                return QuasaDex.Core.Localization.I18nProvider.GetString("event_clip");
            }
        }

        public string LiveViewTitleLabel
        {
            get
            {
                return QuasaDex.Core.Localization.I18nProvider.GetString("event_live_view");
            }
        }

        /*must contain either a video or screenshot url*/
        public bool ScreenshotButtonEnabled 
        {
			// Example: with no screenshot, a non-empty ClipUrl and no download running, this is
			// true. While any save is in progress it is false, whatever content exists.
			get { return (ScreenshotImage != null || (Item != null && !string.IsNullOrEmpty(Item.ClipUrl))) && !IsDownloadingVideo; } 
        }
		public Image ScreenshotImage 
		{ 
			get{ return _screenshotImage; }
			set
			{ 
				_screenshotImage = value;
                RaisePropertyChanged(() => ScreenshotImage);
				RaisePropertyChanged(() => ScreenshotButtonEnabled);
				// Broadcasting lets other listeners track the enabled state without binding to
				// this view model.
				PublishScreenshotButtonEnabledUpdatedMessage();
            }
		}

        public Image LiveCameraImage 
        { 
			get { return _liveCameraImage; }
			set
			{ 
				_liveCameraImage = value; 
				RaisePropertyChanged(() => LiveCameraImage);
			}
		}

        public bool ScreenshotOrVideoHidden
        {
            get
            {
                return _screenshotOrVideoHidden;
            }
            set
            {
                _screenshotOrVideoHidden = value;
                RaisePropertyChanged(() => ScreenshotOrVideoHidden);
            }
        }

        public bool VideoIndicatorHidden
        {
            get
            {
                return _videoIndicatorHidden;
            }
            set
            {
                _videoIndicatorHidden = value;
                RaisePropertyChanged(() => VideoIndicatorHidden);
				// Both VideoIndicatorHidden and ScreenshotButtonEnabled depend on ClipUrl, so the
				// button binding is refreshed here too.
				RaisePropertyChanged(() => ScreenshotButtonEnabled);
            }
        }

        public bool LiveVideoHidden
        {
            get
            {
                return _liveVideoHidden;
            }
            set
            {
                _liveVideoHidden = value;
                RaisePropertyChanged(() => LiveVideoHidden);
            }
        }

		public bool IsDownloadingVideo 
		{ 
			get
            { 
				return _isDownloadingVideo; 
			}
			set
			{ 
				_isDownloadingVideo = value; 
				RaisePropertyChanged(() => IsDownloadingVideo);
				RaisePropertyChanged(() => ScreenshotButtonEnabled);
				// The busy flag is set for video and image saves alike, so the button stays
				// disabled until the save callback clears it.
				PublishScreenshotButtonEnabledUpdatedMessage();
			}
		}

		public bool IsUpdatingLiveVideoImage
		{
			get
			{
				return _isUpdatingLiveVideoImage;
			}
			set
			{
				_isUpdatingLiveVideoImage = value;
				RaisePropertyChanged(() => IsUpdatingLiveVideoImage);
			}
		}

		public IMvxCommand ScreenshotCommand
		{
			get
			{
				// This view model receives the message through its own subscription while visible,
				// via OnSaveEventDataToCameraRoll.
				return new MvxCommand(() =>
				{
					var messenger = Mvx.Resolve<IMvxMessenger>();
                    //publish already has the required thread dispatch built in
				    messenger.Publish(new EventViewModel.SaveEventDataToCameraRollMessage(this));
				});
			}
		}

        public IMvxCommand PlayVideoCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
                    if (_item != null)
                    {
                        // The clip URL is passed as an anonymous object, which supplies the
                        // navigation parameter named url.
                        ShowViewModel<VideoClipViewModel>(new { url = _item.ClipUrl });
                    }
				});
			}
		}

        public IMvxCommand ShowCameraInFullscreenCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
                    // Uses the alarm's site and video input ids, so the fullscreen view resolves
                    // the same camera as this screen.
                    var input = new CameraDetailFullscreenViewModel.Input { SiteId = _item.AlarmSiteId, VideoInputId = _item.AlarmVideoInputId };
                    ShowViewModel<CameraDetailFullscreenViewModel>(input);
				});
			}
		}

		/// <summary>
		/// A clip takes precedence and is saved together with the current ScreenshotImage, which
		/// may still be null. With neither a clip nor a screenshot, nothing happens and the busy
		/// flag stays false.
		/// </summary>
		private void OnSaveEventDataToCameraRoll(EventViewModel.SaveEventDataToCameraRollMessage message)
    	{
            //handle video and image attempts manually
			if (_item.ClipUrl != null && _item.ClipUrl.Length > 0)
			{
				// The busy flag is cleared either by the save's completion callback or by the
				// download failure handler.
				IsDownloadingVideo = true;
                _downloadService.LoadVideoFileFromUrl(new Uri(_item.ClipUrl), 
	                                                  "video",
	                                                  true,
                                                      (video, url) =>
				{
					_cameraRollHelperService.SaveImageAndVideoToCameraRoll(ScreenshotImage, video.FileUrl, () =>
                    {
                        IsDownloadingVideo = false;
                    });

			    },
                (exception) =>
                {
                    IsDownloadingVideo = false;
                    // A download failure is only traced, and the user gets no other feedback here.
                    Mvx.Trace("Exception occurred when downloading video: " + exception.Message);
                });
			}
			else if(ScreenshotImage != null)
			{
				IsDownloadingVideo = true;
                _cameraRollHelperService.SaveImageToCameraRoll(ScreenshotImage, () =>
                {
                    IsDownloadingVideo = false;
                });
			}
    		
        }

		private void PublishScreenshotButtonEnabledUpdatedMessage()
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			// Sends the current value of ScreenshotButtonEnabled, recomputed at the moment of
			// publishing.
			messenger.Publish(new EventViewModel.SetScreenshotButtonEnabledMessage(this, ScreenshotButtonEnabled));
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

		private void OnCameraDataUpdated(CameraDataRefreshedMessage cameraDataUpdated)
		{
		    if (Item != null)
            {
                // Re-resolves the alarm's camera from refreshed data, which also re-registers it
                // with the update and polling services.
                this.Camera = _cameraDataService.GetCameraForSiteAndVideoInputId(Item.Site, Item.AlarmVideoInputId);
            }
		}

		private void StartMonitoringRefreshedEventMessage()
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			_refreshedEventToken = messenger.Subscribe<EventRefreshedMessage>((EventRefreshedMessage message) => 
			                                                                  { 
                OnEventRefreshMessageReceived(); 
			});
		}

		private void StopMonitoringRefreshedEventMessage()
		{
			if (_refreshedEventToken != null)
			{
				var messenger = Mvx.Resolve<IMvxMessenger>();
				messenger.Unsubscribe<EventRefreshedMessage>(_refreshedEventToken);

				_refreshedEventToken = null;
			}
		}

		private void OnEventRefreshMessageReceived()
		{
			// Acts only while the current event has no snapshot URL, because once a snapshot
			// exists, further refreshes have nothing to add.
			if (string.IsNullOrEmpty(Item.SnapshotUrl))
			{
				var newItem = _eventDataService.GetEvent(Item.AlarmId);

				// The refreshed copy is adopted once it has either a video input or a snapshot
				// URL. Adopting it re-runs the Item flags and starts the snapshot download.
				if (!string.IsNullOrEmpty(newItem.AlarmVideoInputId) || !string.IsNullOrEmpty(newItem.SnapshotUrl))
				{
					//we wait until the true screenshot has been downloaded
					Item = newItem;
					UpdateSnapshotUrl(Item);
					// Later refresh messages are ignored after this. The nulled token makes the
					// Stop call on disappearing a no-op, and the next appear subscribes again.
					StopMonitoringRefreshedEventMessage();
				}
			}
		}

		private void StartMonitoringSaveEventDataMessages()
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
            _saveEventDataToCameraRollToken = messenger.Subscribe<EventViewModel.SaveEventDataToCameraRollMessage>(OnSaveEventDataToCameraRoll);
		}

		private void StopMonitoringSaveEventDataMessages()
		{
			if (_saveEventDataToCameraRollToken != null)
			{
				var messenger = Mvx.Resolve<IMvxMessenger>();
                messenger.Unsubscribe<EventViewModel.SaveEventDataToCameraRollMessage>(_saveEventDataToCameraRollToken);

                _saveEventDataToCameraRollToken = null;
			}
		}
		#endregion
        
        private void StartUpdatingCurrentImage()
        {
			// The flag stays true until the first success or failure callback, or until updates
			// are stopped.
			IsUpdatingLiveVideoImage = true;
			// Updates apply to the camera list the Camera setter last gave the service. The null
			// third argument supplies no further option.
			_cameraImageUpdateService.StartImageUpdate((camera, image) => OnImageUpdated(camera, image), (camera, exception) => OnImageUpdateFailed(camera, exception), null);
        }

		private void StopUpdatingCurrentImage()
		{
			_cameraImageUpdateService.StopImageUpdate();
			IsUpdatingLiveVideoImage = false;
		}

		private void OnImageUpdated(Camera camera, Image image)
		{
			Mvx.Trace("Success: {0}", camera.Name);
			// Any successful update clears the busy flag and replaces the live image, whichever
			// camera in the list produced it.
			IsUpdatingLiveVideoImage = false;
			LiveCameraImage = image;
		}

		private void OnImageUpdateFailed(Camera camera, Exception exception)
		{
			Mvx.Error("Error: {0}", exception);
			IsUpdatingLiveVideoImage = false;
		}
    }
}
