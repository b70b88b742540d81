using Cirrious.MvvmCross.ViewModels;

namespace MelleRio.Core
{
	/// <summary>
	/// One camera of a site with its latest image, as an item of the camera grids.
	/// </summary>
	public class SiteCameraPair : MvxNotifyPropertyChanged
	{
		private Image _image;
		/// <summary>
		/// Starts hidden. Both grids also set it to true explicitly when they create pairs.
		/// </summary>
		private bool _loadingIndicatorHidden = true;

		public SiteCameraPair(Site site, Camera camera, bool isFirstCameraOfSite)
		{
			Site = site;
			Camera = camera;
			IsFirstCameraOfSite = isFirstCameraOfSite;
		}

		public Site Site { get; private set; }

		public Camera Camera { get; private set; }

		/// <summary>
		/// True for the site's first camera, which shows the site's name.
		/// </summary>
		public bool IsFirstCameraOfSite { get; private set; }

		public Image Image
		{
			get { return _image; }
			set
			{
				_image = value;
				RaisePropertyChanged(() => Image);
			}
		}

		public bool LoadingIndicatorHidden
		{
			get { return _loadingIndicatorHidden; }
			set
			{
				_loadingIndicatorHidden = value;
				RaisePropertyChanged(() => LoadingIndicatorHidden);
			}
		}

		/// <summary>
		/// An image for a disconnected camera is dropped, and the previous image stays on screen.
		/// </summary>
		public void UpdateImageIfConnected(Image image)
		{
			if (Camera.Connected)
			{
				Image = image;
			}
		}
	}
}
