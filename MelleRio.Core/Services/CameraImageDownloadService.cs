/*
 * Fetches a camera's image into a local file and returns it as an Image. If the caller passes no
 * URL, the service first asks ICameraService for one and wraps that callback API in a
 * TaskCompletionSource. It then issues a GET with the stored login credentials and writes the
 * response body to the file store. The task fails with CameraNotConnectedException when the camera
 * is not connected, and cancels when the token is triggered.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.Network.Rest;

namespace MelleRio.Core
{
    /// <summary>
    /// Downloads the current image of a camera into a local file.
    /// </summary>
    public class CameraImageDownloadService : ICameraImageDownloadService
    {
        private const string ImageDirectory = "images";

        private ICameraService _cameraService;
        private IMvxRestClient _client;
        private IMvxFileStore _fileStore;
        private ILoginDataService _loginDataService;

        public CameraImageDownloadService(ICameraService cameraService, IMvxRestClient client, IMvxFileStore fileStore, ILoginDataService loginDataService)
        {
            _cameraService = cameraService;
            _client = client;
            _fileStore = fileStore;
            _loginDataService = loginDataService;
        }

        public async Task<Image> RequestImageDownloadAsync(Camera camera, Uri downloadUrl, CancellationToken cancellationToken)
        {
            if (!camera.Connected)
            {
                // This check runs before any request, so a disconnected camera never causes
                // network traffic.
                throw new CameraNotConnectedException(camera);
            }

            if (downloadUrl == null)
            {
                downloadUrl = await GetCameraImageUrl(camera);
            }
            // Cancellation requested while the URL lookup is running stops the call here, before
            // the download starts.
            cancellationToken.ThrowIfCancellationRequested();

            // Each camera has one fixed file, so a VideoInputId of "7" always writes
            // "images/7.jpg". Each download replaces that camera's previous image.
            var filePath = ImageDirectory + "/" + camera.VideoInputId + ".jpg";
            await Download(downloadUrl, filePath, cancellationToken);
            return new Image(_fileStore.NativePath(filePath));
        }

        private Task<Uri> GetCameraImageUrl(Camera camera)
        {
            var tcs = new TaskCompletionSource<Uri>();
            // The Try variants keep a second callback invocation from throwing on an already
            // completed task.
            _cameraService.GetCameraImageUrl(camera.VideoInputId, url => tcs.TrySetResult(url), exception => tcs.TrySetException(exception));
            return tcs.Task;
        }

        private Task Download(Uri url, string filePath, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            var request = new MvxStringRestRequest(url, null, "GET", "image/jpeg");
            request.Credentials = new NetworkCredential(_loginDataService.Username, _loginDataService.Password);

            _client.MakeRequest(request, (MvxStreamRestResponse response) =>
            {
                try
                {
                    // The token is checked only once the response has arrived. The request itself
                    // is not aborted, but the body is then discarded and the task ends as
                    // canceled.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                        return;
                    }
                    // Exceptions from writing or copying go to the catch block and fault the task
                    // instead of escaping the callback.
                    _fileStore.WriteFile(filePath, (Stream fileStream) => response.Stream.CopyTo(fileStream));
                    tcs.TrySetResult(true);
                }
                catch (Exception exception)
                {
                    tcs.TrySetException(exception);
                }
            }, exception => tcs.TrySetException(exception));
            return tcs.Task;
        }
    }
}
