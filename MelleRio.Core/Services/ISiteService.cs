/*
 * Declares an awaitable fetch of the site list with no parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface ISiteService
	{
		Task<IList<Site>> GetSites();
	}
}
