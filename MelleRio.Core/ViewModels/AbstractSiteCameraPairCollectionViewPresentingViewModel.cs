/*
 * Base view model for a collection view that shows one site and camera per row. Like the grouped
 * variant, it starts and stops camera image updates with view appearance and with the app entering
 * the foreground or background. It also drives each pair's loading indicator, which is shown when
 * an update starts and hidden on success or failure. Choosing a pair opens the fullscreen camera
 * detail for its site and video input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;

using QuasaDex.Core;

namespace MelleRio.Core
{
	public partial class AbstractSiteCameraPairCollectionViewPresentingViewModel : MelleRioViewModel
	{
		public AbstractSiteCameraPairCollectionViewPresentingViewModel (ICameraImageUpdateService cameraImageUpdateService, IDataPollingService dataPollingService)
		{
			this._cameraImageUpdateService = cameraImageUpdateService;
			this._dataPollingService = dataPollingService;
		}

		protected readonly ICameraImageUpdateService _cameraImageUpdateService;
		protected readonly IDataPollingService _dataPollingService;

		public override void OnViewModelWillAppear ()
		{
			base.OnViewModelWillAppear ();
			this.StartUpdatingCurrentImage ();
		}

		public override void OnViewModelWillDisappear ()
		{
			base.OnViewModelWillDisappear ();
			this.StopUpdatingCurrentImage ();
		}

		protected override void OnApplicationWillEnterForegroundMessage (ApplicationWillEnterForegroundMessage message)
		{
			base.OnApplicationWillEnterForegroundMessage (message);
			this.StartUpdatingCurrentImage ();
		}

		protected override void OnApplicationDidEnterBackgroundMessage (ApplicationDidEnterBackgroundMessage message)
		{
			base.OnApplicationDidEnterBackgroundMessage (message);
			this.StopUpdatingCurrentImage ();
		}

		ObservableCollection<SiteCameraPair> _cameras = new ObservableCollection<SiteCameraPair>();
		public ObservableCollection<SiteCameraPair> Cameras 
		{
			get { return this._cameras; }
			set
			{
				this._cameras = value;
				this.RaisePropertyChanged (() => this.Cameras);
			}
		}

		void OnImageUpdated (Camera camera, Image image) 
		{
			this.InvokeOnMainThread (() =>
			{
				Mvx.Trace("Success: {0}", camera.Name);
				var pair = this.GetFirstOrDefaultPairForCamera (camera);
				if (pair != null) 
				{
					// The loading indicator is hidden after the image is passed to the pair.
					pair.UpdateImageIfConnected (image);
					pair.LoadingIndicatorHidden = true;
				}
			});
		}

		void OnImageUpdateFailed (Camera camera, Exception exception)
		{
			// A failure is logged and only hides the loading indicator; the pair's image is left
			// unchanged.
			this.InvokeOnMainThread(() =>
			{
				Mvx.Error ("Error: {0}", exception);
				var pair = this.GetFirstOrDefaultPairForCamera (camera);
				if (pair != null) 
				{
					pair.LoadingIndicatorHidden = true;
				}
			});
		}

		void OnUpdateDidStart (Camera camera)
		{
			// Unlike the success and failure callbacks, this one changes the pair on the calling
			// thread.
			var pair = this.GetFirstOrDefaultPairForCamera (camera);
			if (pair != null)
			{
				pair.LoadingIndicatorHidden = false;
			}
		}

		SiteCameraPair GetFirstOrDefaultPairForCamera (Camera camera)
		{
			// Rows without a camera are skipped; returns null when no row holds the camera.
			return this.Cameras.FirstOrDefault (p => 
				{
					var c = p.Camera;
					return c != null && c.Equals (camera);
				});
		}

		void StartUpdatingCurrentImage ()
		{
			this._cameraImageUpdateService.StartImageUpdate (OnImageUpdated, OnImageUpdateFailed, OnUpdateDidStart);
		}

		void StopUpdatingCurrentImage ()
		{
			this._cameraImageUpdateService.StopImageUpdate ();
		}

		public virtual IMvxCommand SiteCameraPairShowDetailCommand
		{
			get
			{
				// A new command is built on every read of the property; the pair's Site and Camera
				// provide the ids placed in the detail view model's Input.
				return new MvxCommand<SiteCameraPair>(pair => 
					{
                        this.ShowViewModel<CameraDetailFullscreenViewModel> (new CameraDetailFullscreenViewModel.Input { SiteId = pair.Site.SiteId, VideoInputId = pair.Camera.VideoInputId });
					});
            }
        }
    }
}
