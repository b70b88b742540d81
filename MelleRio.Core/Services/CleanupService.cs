/*
 * Clears the data the app holds. Cleanup first resets the event, site and camera data services
 * synchronously, in that order, and then awaits the deletion of local files through the local
 * storage service. Because the resets run first, an exception from any reset ends Cleanup before
 * any file is deleted.
 */
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public class CleanupService : ICleanupService
	{
		readonly ICameraDataService           _cameraDataService;
		readonly IEventDataService            _eventDataService;
		readonly ILocalStorageService         _localStorageService;
		readonly IPushSettingsService         _pushSettingsService;
		readonly ISiteDataService             _siteDataService;
		readonly IUserDataService             _userDataService;

		public CleanupService (IEventDataService eventDataService, ILocalStorageService localStorageService, ISiteDataService siteDataService, ICameraDataService cameraDataService, IPushSettingsService pushSettingsService, IUserDataService userDataService)
		{
			this._eventDataService                                = eventDataService;			
			this._localStorageService                             = localStorageService;			
			this._siteDataService                                 = siteDataService;
			this._cameraDataService                               = cameraDataService;
			this._pushSettingsService                             = pushSettingsService;
			this._userDataService                                 = userDataService;
		}

		public async Task Cleanup ()
		{
			this._eventDataService.Reset();
			this._siteDataService.Reset ();
			this._cameraDataService.Reset ();
			// This is the only awaited step; the returned task completes when the deletion
			// finishes, and a deletion failure surfaces through that task.
			await this._localStorageService.DeleteLocalFiles ();
		}
	}
}
