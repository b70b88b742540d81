/*
 * Declares a first-launch check and a call that records a launch.
 */
namespace MelleRio.Core
{
	public interface IApplicationLifecycleService
	{
		bool IsFirstApplicationLaunch();

		void RegisterApplicationLaunch();
	}
}
