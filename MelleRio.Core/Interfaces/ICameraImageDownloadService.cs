/*
 * Declares an awaitable, cancellable download of a camera's image from a given URL.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface ICameraImageDownloadService
	{
		Task<Image> RequestImageDownloadAsync(Camera camera, Uri downloadUrl, CancellationToken cancellationToken);
	}
}
