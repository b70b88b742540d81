/*
 * Declares updating a site's location, reporting success or an exception.
 */
using System;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface ISiteLocationService
	{
		Task UpdateLocationForSite(Site site, Action onSucceeded, Action<Exception> onFailed);
	}
}
