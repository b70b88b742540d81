/*
 * Declares awaitable polling over a settable camera list, and a call to stop it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface IDataPollingService
	{
		IList<Camera> CurrentCameras { get; set; }

		Task StartPolling();

		void StopPolling();
	}
}
