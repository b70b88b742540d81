/*
 * Declares local persistence of the user, the site list, each site's cameras and the event list.
 * It also declares a camera lookup by video input id and an awaitable deletion of local files.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface ILocalStorageService
	{
		Task WriteUser(User user);

		User GetUser();

		void WriteSites(IList<Site> sites);

		IList<Site> ReadSites();

		void WriteCameras(Site site, IList<Camera> cameras);

		IList<Camera> ReadCameras(Site site);

		Camera GetCamera (Site site, string videoInputId);

		void WriteEvents(IList<EventItem> events);

		IList<EventItem> ReadEvents();

		Task DeleteLocalFiles();
	}
}
