/*
 * Declares an awaitable fetch of the event list with no parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface IEventService
	{
		Task<IList<EventItem>> GetEvents();
	}
}
