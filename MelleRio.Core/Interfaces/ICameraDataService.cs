/*
 * Declares access to cameras per site: lookups by site or by video input id, a reverse
 * camera-to-site lookup, and refreshes. Refreshes come in a plain form and a Task form whose
 * callbacks receive the refreshed list or camera, or the exception.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MelleRio.Core
{
	public interface ICameraDataService
	{
		IList<Camera> GetCamerasForSite(Site site);

		Task<IList<Camera>> GetCamerasForSiteAsync(Site site);

		Camera GetCameraForSiteAndVideoInputId(Site site, string videoInputId);

		Site GetSiteForCamera(Camera camera);

		void RefreshCamerasForSite(Site site);

		Task RefreshCamerasForSite(Site site, Action<IList<Camera>> onSucceeded, Action<Exception> onError);

		void RefreshCamera(Camera camera);

		Task RefreshCamera(Camera camera, Action<Camera> onSucceeded, Action<Exception> onError);

		void RefreshCameras(IList<Camera> cameras);

		void Reset();
	}
}
