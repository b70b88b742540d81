/*
 * Declares a single start call for reachability monitoring, with no stop counterpart.
 */
namespace MelleRio.Core
{
	public interface IReachabilityMonitoringService
	{
		void StartMonitoringReachabilityChanges();
	}
}
