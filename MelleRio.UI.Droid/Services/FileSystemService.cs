/*
 * Free external storage in whole megabytes: available blocks times block size, divided by
 * 1,048,576 and rounded down.
 */
using Android.OS;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	public class FileSystemService : IFileSystemService
	{
		public ulong GetFreeDiskSpaceInMegabytes()
		{
			var stat = new StatFs(Environment.ExternalStorageDirectory.AbsolutePath);
			return (ulong)(stat.AvailableBlocksLong * stat.BlockSizeLong / (1024 * 1024));
		}
	}
}
