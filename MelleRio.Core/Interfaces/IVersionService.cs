/*
 * Declares a read-only version name, version code and version string.
 */
namespace MelleRio.Core
{
	public interface IVersionService
	{
		string CurrentVersionName { get; }

		string CurrentVersionCode { get; }

		string CurrentVersionString { get; }
	}
}
