/*
 * Holds one site and up to three of its cameras as bindable slots for a list row, together with
 * each slot's last image. The constructor fills the slots from the first three list entries and
 * asks the camera image update service for each camera's last image. Later images arrive through
 * UpdateImageForCamera, which routes an image to the slot whose camera is equal and raises a
 * property change. The commands use the view dispatcher to open either the full camera list for
 * the site or the detail screen for one camera.
 */
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using QuasaDex.Core.Localization;

namespace MelleRio.Core
{
	/// <summary>
	/// Groups the site with up to three of its cameras, which are shown in the list.
	/// "+ More" leads to a screen which displays all cameras of the site.
	/// </summary>
	public class SiteCameraGroup : MvxNotifyPropertyChanged
	{
		private Image _imageCamera1;
		private Image _imageCamera2;
		private Image _imageCamera3;


		public SiteCameraGroup(Site site, IList<Camera> cameras)
		{
			Site = site;

			// A null list leaves every slot empty, so HasNoCamera is true and the image update
			// service is never resolved.
			if (cameras != null)
			{
				var imageUpdateService = Mvx.Resolve<ICameraImageUpdateService>();

				// Cameras beyond the third are ignored. For example, a list of five fills slots 1
				// to 3 only.
				if (cameras.Count > 0)
				{
					Camera1 = cameras[0];
					UpdateImageForCamera(Camera1, imageUpdateService.RequestLastImage(Camera1));
				}

				if (cameras.Count > 1)
				{
					Camera2 = cameras[1];
					UpdateImageForCamera(Camera2, imageUpdateService.RequestLastImage(Camera2));
				}

				if (cameras.Count > 2)
				{
					Camera3 = cameras[2];
					UpdateImageForCamera(Camera3, imageUpdateService.RequestLastImage(Camera3));
				}
			}
		}

		public Site Site { get; private set; }


		#region "No Cameras" indicator

		public bool HasNoCamera
		{
			// True only when all three slots are empty, which happens for a null or empty camera
			// list.
			get { return Camera1 == null && Camera2 == null && Camera3 == null; }
		}

		public string HasNoCameraHint
		{
			get { return I18nProvider.GetString("no_cameras"); }
		}

		#endregion

		#region Camera 1

		public Camera Camera1 { get; private set; }

		public bool HasCamera1
		{
			get { return Camera1 != null; }
		}

		/// <summary>
		/// Reads Camera1 directly, so bind it only where HasCamera1 is true. The same holds for the
		/// matching properties of slots 2 and 3.
		/// </summary>
		public bool HasCamera1HighPriorityConnectionActive
		{
			get { return Camera1.HighPriorityConnectionActive; }
		}

		public bool IsCamera1Connected
		{
			get { return Camera1.Connected; }
		}

		#endregion

		#region Camera 2

		public Camera Camera2 { get; private set; }

		public bool HasCamera2
		{
			get { return Camera2 != null; }
		}

		public bool HasCamera2HighPriorityConnectionActive
		{
			get { return Camera2.HighPriorityConnectionActive; }
		}

		public bool IsCamera2Connected
		{
			get { return Camera2.Connected; }
		}

		#endregion

		#region Camera 3

		public Camera Camera3 { get; private set; }

		public bool HasCamera3
		{
			get { return Camera3 != null; }
		}

		public bool HasCamera3HighPriorityConnectionActive
		{
			get { return Camera3.HighPriorityConnectionActive; }
		}

		public bool IsCamera3Connected
		{
			get { return Camera3.Connected; }
		}

		#endregion

		#region Side-agnostic

		/// <summary>
		/// Image for the first camera. Loaded by the ICameraImageUpdateService.
		/// </summary>
		public Image ImageCamera1
		{
			get { return _imageCamera1; }
			set
			{
				_imageCamera1 = value;
				RaisePropertyChanged(() => ImageCamera1);
			}
		}

		/// <summary>
		/// Image for the second camera. Loaded by the ICameraImageUpdateService.
		/// </summary>
		public Image ImageCamera2
		{
			get { return _imageCamera2; }
			set
			{
				_imageCamera2 = value;
				RaisePropertyChanged(() => ImageCamera2);
			}
		}

		/// <summary>
		/// Image for the third camera. Loaded by the ICameraImageUpdateService.
		/// </summary>
		public Image ImageCamera3
		{
			get { return _imageCamera3; }
			set
			{
				_imageCamera3 = value;
				RaisePropertyChanged(() => ImageCamera3);
			}
		}

		/// <summary>
		/// Matches by Equals in slot order, so a camera equal to both Camera1 and Camera2 updates
		/// only ImageCamera1. A null camera, or one in no slot, changes nothing.
		/// </summary>
		public void UpdateImageForCamera(Camera camera, Image image)
		{
			if (camera != null)
			{
				if (camera.Equals(Camera1))
				{
					ImageCamera1 = image;
				}
				else if (camera.Equals(Camera2))
				{
					ImageCamera2 = image;
				}
				else if (camera.Equals(Camera3))
				{
					ImageCamera3 = image;
				}
			}
		}

		#endregion

		public IMvxCommand MoreCommand
		{
			get
			{
				// A new command object is built on every read of this property.
				return new MvxCommand(() =>
				{
					var dispatcher = Mvx.Resolve<IMvxViewDispatcher>();
					var parameters = new Dictionary<string, string>();
					// The list screen receives only the site id, as a string parameter in the
					// bundle.
					parameters["siteId"] = Site.SiteId;

					var request = new MvxViewModelRequest(typeof(CameraListViewModel), new MvxBundle(parameters), null, null);
					dispatcher.ShowViewModel(request);
				});
			}
		}

		public string MoreCommandLabel
		{
			get { return I18nProvider.GetString("sites_list_more"); }
		}

		public IMvxCommand Camera1Command
		{
			get
			{
				return new MvxCommand(() =>
				{
					ShowCameraDetails(Camera1);
				});
			}
		}

		public IMvxCommand Camera2Command
		{
			get
			{
				return new MvxCommand(() =>
				{
					ShowCameraDetails(Camera2);
				});
			}
		}

		public IMvxCommand Camera3Command
		{
			get
			{
				return new MvxCommand(() =>
				{
					ShowCameraDetails(Camera3);
				});
			}
		}

		public void ShowCameraDetails(Camera camera)
		{
			// A null camera makes the command do nothing, which covers the commands for empty
			// slots.
			if (camera != null)
			{
				// The detail screen identifies the camera by site id and video input id, passed as
				// a simple property dictionary.
				var input = new CameraDetailViewModel.Input()
				{
					SiteId = Site.SiteId,
					VideoInputId = camera.VideoInputId
				};

				var dispatcher = Mvx.Resolve<IMvxViewDispatcher>();
				var request = new MvxViewModelRequest(typeof(CameraDetailViewModel), new MvxBundle(input.ToSimplePropertyDictionary()), null, null);
				dispatcher.ShowViewModel(request);
			}
		}
	}
}
