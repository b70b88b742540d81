using Android.Content;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Android: phone or tablet by the device's resources; the info list is the side menu.
	/// </summary>
	public class PlatformService : IPlatformService
	{
		private readonly bool _isTablet;

		public PlatformService(Context applicationContext)
		{
			// The flag is read once, at construction, from a boolean resource that Android picks
			// by the device's configuration.
			_isTablet = applicationContext.Resources.GetBoolean(Resource.Boolean.IsTablet);
		}

		public string Platform
		{
			get { return "Android"; }
		}

		public bool IsTablet
		{
			get { return _isTablet; }
		}

		public bool IsPhone
		{
			get { return !_isTablet; }
		}

		public bool IsUsingSideMenuForInfoViewModel
		{
			// On Android the info view model is always shown through the side menu.
			get { return true; }
		}
	}
}
