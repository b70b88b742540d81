/*
 * On logout, disables push notifications through the push settings service and passes no success
 * or error callbacks.
 */
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public class OnLogoutService : IOnLogoutService
	{
		private readonly IPushSettingsService _pushSettingsService;

		public OnLogoutService(IPushSettingsService pushSettingsService)
		{
			_pushSettingsService = pushSettingsService;
		}

		public async Task OnLogout()
		{
			await _pushSettingsService.DisablePushNotifications(null, null);
		}
	}
}
