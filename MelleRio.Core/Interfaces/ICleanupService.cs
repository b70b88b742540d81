/*
 * Declares one awaitable cleanup operation with no arguments or result.
 */
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface ICleanupService
	{
		Task Cleanup();
	}
}
