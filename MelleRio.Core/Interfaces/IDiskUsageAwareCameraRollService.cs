/*
 * Declares saving an image, or an image plus a video URL, with an optional completion callback.
 */
using System;

namespace MelleRio.Core
{
	public interface IDiskUsageAwareCameraRollService
	{
		void SaveImageToCameraRoll(Image image, Action onFinished = null);

		void SaveImageAndVideoToCameraRoll(Image image, Uri videoUrl, Action onFinished = null);
	}
}
