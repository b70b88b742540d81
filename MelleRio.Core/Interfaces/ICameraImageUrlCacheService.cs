/*
 * Declares getting and storing a download URL keyed by camera.
 */
using System;

namespace MelleRio.Core
{
	public interface ICameraImageUrlCacheService
	{
		Uri GetDownloadUrlForCamera(Camera camera);

		void PutDownloadUrlForCamera(Camera camera, Uri url);
	}
}
