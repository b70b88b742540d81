/*
 * Base for asset bundle services: subclasses map asset names to paths and open streams, and
 * ReadData uses Open to load a whole asset into a byte array.
 */
using System;
using System.IO;

namespace MelleRio.Core
{
	public abstract class AbstractAssetBundleService : IAssetBundleService
	{
		public abstract string PathForAssetWithName (string assetName);

		public abstract Stream Open (string pathName);

		protected AbstractAssetBundleService ()
		{
		}

		public byte[] ReadData (string pathName)
		{
			using (var ms = new MemoryStream ())
			{
				// ReadData disposes the stream that Open returns once it has been copied.
				using (Stream input = this.Open (pathName))
				{
					input.CopyTo (ms);
				}
				return ms.ToArray ();
			}
		}
	}
}
