/*
 * Declares resolving an asset name to a path, and opening or reading a path's bytes.
 */
using System.IO;

namespace MelleRio.Core
{
	public interface IAssetBundleService
	{
		string PathForAssetWithName(string assetName);

		Stream Open(string pathName);

		byte[] ReadData(string pathName);
	}
}
