/*
 * Declares arming or disarming a site by id, with success and failure callbacks.
 */
using System;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface ISiteArmingService
	{
		Task SetSiteArmed(string siteId, bool armed, Action onSucceeded, Action<Exception> onFailed);
	}
}
