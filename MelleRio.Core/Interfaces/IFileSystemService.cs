/*
 * Declares reading free disk space as an unsigned count of megabytes.
 */
namespace MelleRio.Core
{
	public interface IFileSystemService
	{
		ulong GetFreeDiskSpaceInMegabytes ();
	}
}
