/*
 * Declares callback-based image and video downloads to a named file; success receives the result
 * plus a Uri, and video downloads can use a cache.
 */
using System;

namespace MelleRio.Core
{
	public interface IDownloadService
	{
		void LoadImageFileFromUrl(Uri downloadUrl, string fileName, Action<Image, Uri> onSucceeded, Action<Exception> onFailed);

		void LoadVideoFileFromUrl(Uri downloadUrl, string fileName, bool useCache, Action<Video, Uri> onSucceeded, Action<Exception> onFailed);
	}
}
