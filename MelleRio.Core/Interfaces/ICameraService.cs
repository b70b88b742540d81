/*
 * Declares fetching a site's cameras by site id, and a camera's image URL by video input id
 * through success and failure callbacks.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MelleRio.Core
{
  	public interface ICameraService
   	{
		Task<IList<Camera>> GetCameras(string siteId);

		Task GetCameraImageUrl(string videoInputId, Action<Uri> onSucceeded, Action<Exception> onFailed);
	}
}
