using System;
using System.Collections.Generic;

namespace MelleRio.Core
{
	/// <summary>
	/// Callbacks receive the camera with each result, so one handler can serve every camera.
	/// </summary>
	public interface ICameraImageUpdateService
	{
		IList<Camera> Cameras { get; set; }

		#region Public methods

		// Starts the image update service - calls its callbacks when an image have been loaded for a given camera
		void StartImageUpdate(Action<Camera, Image> onSucceeded, Action<Camera, Exception> onFailed, Action<Camera> onUpdateDidStart = null);

		// Stops the image update service
		void StopImageUpdate();

		// Request the image for a camera directly (if it is on the list of cameras)
		Image RequestLastImage(Camera camera);
		#endregion
	}
}
