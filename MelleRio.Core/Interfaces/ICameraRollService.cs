/*
 * Declares saving an image or a video URL to the camera roll, with separate callbacks for success,
 * failure and denied permission.
 */
using System;

namespace MelleRio.Core
{
	public interface ICameraRollService
	{
		void WriteImageToCameraRoll(Image image, Action onSucceeded, Action onFailed, Action onPermissionDenied);

		void WriteVideoToCameraRoll(Uri videoUrl, Action onSucceeded, Action onFailed, Action onPermissionDenied);
	}
}
