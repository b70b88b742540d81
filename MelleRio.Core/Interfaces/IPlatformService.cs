/*
 * Declares the platform name, tablet and phone flags, and whether info uses a side menu.
 */
namespace MelleRio.Core
{
	public interface IPlatformService
	{
		string Platform { get; }

		bool IsTablet { get; }

		bool IsPhone { get; }

		bool IsUsingSideMenuForInfoViewModel { get; }
	}
}
