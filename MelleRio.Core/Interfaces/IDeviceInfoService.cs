/*
 * Declares read-only device identity values plus a settable push token and push flag.
 */
namespace MelleRio.Core
{
	public interface IDeviceInfoService
	{
		string UniqueDeviceId { get; }

		string DeviceName { get; }

		string DeviceType { get; }

		string PushToken { get; set; }

		bool PushEnabled { get; set; }
	}
}
