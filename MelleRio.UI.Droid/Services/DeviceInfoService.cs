/*
 * Names the device by manufacturer and model, for example "M" and "X1" give "M X1", and reports
 * its type as Android.
 */
using Android.OS;
using MelleRio.Core;
using QuasaDex.Core.UserPreferences;

namespace MelleRio.UI.Droid
{
	public class DeviceInfoService : AbstractDeviceInfoService
	{
		public DeviceInfoService(IUserPreferencesService userPreferencesService) : base(userPreferencesService)
		{
		}

		public override string DeviceName
		{
			get { return Build.Manufacturer + " " + Build.Model; }
		}

		public override string DeviceType
		{
			get { return "Android"; }
		}
	}
}
