/*
 * Runs a background loop that takes cameras in turn from the scheduling service, downloads each
 * camera's image, caches it under the camera's VideoInputId plus ".jpg", and remembers the URL
 * used. StartImageUpdate stores the callbacks and starts the loop only if none is running.
 * StopImageUpdate cancels the token and signals the wait handle, so a loop that is parked waiting
 * for a camera list wakes up and exits. Each pass returns a result that chooses the next step:
 * move on, retry the same camera after a delay, delay and continue, or block until Cameras is
 * assigned. The notify helpers check the token before calling back, so a cancellation ends the
 * loop through OperationCanceledException.
 */
using MelleRio.Core;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Network.Reachability;
using QuasaDex.Core.Caching;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MelleRio.Core
{
    public class CameraImageUpdateService : ICameraImageUpdateService
    {
        /// <summary>
        /// This 3 second pause is used both before retrying the same camera and before moving on
        /// after a failure.
        /// </summary>
        private const int DelayBetweenDelayedUpdatesInMillis = 3000;
        private ICameraSchedulingService _cameraSchedulingService;
        private ICameraImageDownloadService _cameraImageDownloadService;
        private ICacheService _cacheService; 
        private ICameraImageUrlCacheService _cameraImageUrlCacheService;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// This is the camera of the current pass. It is shared with NotifyOnFailed and kept
        /// between passes, so a retry reuses it without asking the scheduler again.
        /// </summary>
        private Camera _camera;
        private Action<Camera> _onUpdateDidStart;
        private Action<Camera, Image> _onSuceeded;
        private Action<Camera, Exception> _onFailed;
        /// <summary>
        /// The handle starts unsignaled. It is set by the Cameras setter and by StopImageUpdate to
        /// release a loop waiting in WaitForCameraList.
        /// </summary>
        private EventWaitHandle _cameraListReady = new AutoResetEvent(false);

        public CameraImageUpdateService(ICameraSchedulingService cameraSchedulingService, 
            ICameraImageDownloadService cameraImageDownloadService, 
            ICacheService cacheService,
            ICameraImageUrlCacheService cameraImageUrlCacheService)
        {
            _cameraSchedulingService = cameraSchedulingService; 
            _cameraImageDownloadService = cameraImageDownloadService;
            _cacheService = cacheService;
            _cameraImageUrlCacheService = cameraImageUrlCacheService;
        }

        public IList<Camera> Cameras {
            get { 
                return _cameraSchedulingService.Cameras;
            }
            set { 
                _cameraSchedulingService.Cameras = value;
                // This releases a loop that found no camera and is waiting for a new list.
                _cameraListReady.Set();
            }
        }

        public Image RequestLastImage(Camera camera) {
            Image image = null;
            // The key matches the one DoImageUpdate writes, so this returns the last downloaded
            // image. It returns null when nothing is cached.
            if (_cacheService.TryGetObject<Image>(camera.VideoInputId + ".jpg", out image))
            {
                return image;
            }
            return null;
        }

        public void StartImageUpdate(Action<Camera, Image> onSucceeded, Action<Camera, Exception> onFailed, Action<Camera> onUpdateDidStart = null)
        {
            // A second call while a loop is running is ignored and keeps the original callbacks.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
                _onUpdateDidStart = onUpdateDidStart;
                _onSuceeded = onSucceeded;
                _onFailed = onFailed;
                // The returned task is not awaited, so this call returns once the loop reaches its
                // first pending await, and the loop carries on in the background.
                RunImageUpdateLoop(_cancellationTokenSource.Token);
            }
        }

        public void StopImageUpdate()
        {
            if (_cancellationTokenSource != null)
            {
                Mvx.Trace("{0} {1}: Cancellation requested", this, GetHashCode());
                _cancellationTokenSource.Cancel();
                // Clearing the source lets a later StartImageUpdate begin a new loop. The old loop
                // still holds its own, now cancelled, token.
                _cancellationTokenSource = null;
                // This wakes a loop blocked on the handle so it reaches the cancellation check
                // after the switch.
                _cameraListReady.Set();
            } 
            else
            {
                Mvx.Trace("{0} {1}: Cancellation requested even though image updates were not running", this, GetHashCode());
            }
        }

        private async Task RunImageUpdateLoop(CancellationToken cancellationToken)
        {
            try
            {
                Mvx.Trace("{0} {1}: Starting image updates", this, GetHashCode());

                // When set, the next pass reuses _camera instead of advancing the scheduler.
                bool retrySameCamera = false;
                while (true)
                {
                    ImageUpdateResult nextUpdateResult = await DoImageUpdate(retrySameCamera, cancellationToken);
                    switch (nextUpdateResult)
                    {
                        case ImageUpdateResult.Ok:
                            {
                                retrySameCamera = false;
                            }
                            break;
                        case ImageUpdateResult.RetrySameCamera:
                            {
                                retrySameCamera = true;
                                // If cancelled during the delay, Task.Delay throws
                                // TaskCanceledException, a subclass of OperationCanceledException,
                                // which the catch below handles.
                                await Task.Delay(DelayBetweenDelayedUpdatesInMillis, cancellationToken);
                            }
                            break;
                        case ImageUpdateResult.DelayNextUpdate:
                            {
                                // The retry flag is left as it is here. After an earlier
                                // RetrySameCamera, the next pass still reuses the same camera.
                                await Task.Delay(DelayBetweenDelayedUpdatesInMillis, cancellationToken);
                            }
                            break;
                        case ImageUpdateResult.WaitForCameraList:
                            {
                                // Reset clears any earlier signal, so only a Set that comes after
                                // this point ends the wait.
                                _cameraListReady.Reset();
                                await _cameraListReady.WaitOneTask();
                            }
                            break;
                    }
                    // This check covers paths that do not observe the token themselves, such as Ok
                    // and waking from the camera-list wait after a stop.
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
            catch (OperationCanceledException)
            {
                Mvx.Trace("{0} {1}: Cancelled further image updates", this, GetHashCode());
            }
        }

        private async Task<ImageUpdateResult> DoImageUpdate(bool retrySameCamera, CancellationToken cancellationToken) 
        {
            try {
                if (!retrySameCamera) // in timeout mode calling GetNextCamera would suppress the retry for the same camera as the internal pointer to the current camera would be increased by one
                {
                    _camera = _cameraSchedulingService.GetNextCamera();
                }
                // The camera is null when the scheduler has no list or an empty list.
                if (_camera != null)
                {
                    // This is null when no URL has been recorded for this camera yet; it is passed
                    // to the download service as is.
                    Uri requestUrl = _cameraImageUrlCacheService.GetDownloadUrlForCamera(_camera);
                    NotifyOnUpdateDidStart(_camera, cancellationToken);
                    Image image = await _cameraImageDownloadService.RequestImageDownloadAsync(_camera, requestUrl, cancellationToken);
                    await _cacheService.PutObjectAsync(_camera.VideoInputId + ".jpg", image);
                    // The URL is recorded only after the download and the cache write have both
                    // succeeded.
                    _cameraImageUrlCacheService.PutDownloadUrlForCamera(_camera, requestUrl);
                    // If cancellation arrives here, the OperationCanceledException lands in the
                    // general catch below. NotifyOnFailed then checks the token again and rethrows
                    // it, so the loop still stops.
                    NotifyOnSucceeded(_camera, image, cancellationToken);
                    return ImageUpdateResult.Ok;
                } 
                else
                {
                    return ImageUpdateResult.WaitForCameraList;
                }
            } 
            catch (CameraNotConnectedException exception) 
            {
                NotifyOnFailed(exception, cancellationToken);
                // With several cameras the loop waits and moves on to the next one. With a single
                // camera that is not connected, it waits for a new camera list.
                if (Cameras.Count > 1)
                {
                    return ImageUpdateResult.DelayNextUpdate;
                }
                return ImageUpdateResult.WaitForCameraList;

            }
            catch (TimeoutException exception) 
            {
                NotifyOnFailed(exception, cancellationToken);
                if (Cameras.Count > 1)
                {
                    return ImageUpdateResult.DelayNextUpdate;
                }
                // A single camera that timed out is retried after the delay instead of blocking on
                // the camera list.
                return ImageUpdateResult.RetrySameCamera;
            }
            catch (MissingNetworkConnectionException exception) 
            {
                NotifyOnFailed(exception, cancellationToken);
                // A missing network always delays and continues, whatever the number of cameras.
                return ImageUpdateResult.DelayNextUpdate;
            }
            catch (Exception exception) 
            {
                NotifyOnFailed(exception, cancellationToken);
                return ImageUpdateResult.DelayNextUpdate;
            }    
        }

        private void NotifyOnUpdateDidStart(Camera camera, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_onUpdateDidStart != null)
            {
                _onUpdateDidStart.Invoke(camera);
            }
        }

        private void NotifyOnSucceeded(Camera camera, Image image, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_onSuceeded != null)
            {
                _onSuceeded.Invoke(camera, image);
            }
        }

        private void NotifyOnFailed(Exception exception, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (_onFailed != null)
            {
                // The failure is reported against _camera, the camera of the pass that failed.
                _onFailed.Invoke(_camera, exception);
            }
        }

        /// <summary>
        /// Each value tells RunImageUpdateLoop what to do after a pass.
        /// </summary>
        private enum ImageUpdateResult
        {
            Ok,
            RetrySameCamera,
            DelayNextUpdate,
            WaitForCameraList
        }
    }
}
