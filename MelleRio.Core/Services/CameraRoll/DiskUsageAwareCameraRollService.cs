/*
 * Saves screenshots and videos to the camera roll only when enough disk space is free, and reports
 * every outcome with an info alert. Each camera roll write takes three callbacks: success, general
 * error and permission error. Each path shows its own localized message and then calls onFinished
 * if one was given. onFinished runs right after the alert is requested, not after the user
 * dismisses it, because no onDismiss callback is passed. For an image plus a video, the video is
 * written only after the image has succeeded.
 */
using System;

using QuasaDex.Core.Localization;

namespace MelleRio.Core
{
    public class DiskUsageAwareCameraRollService : IDiskUsageAwareCameraRollService
    {
        /// <summary>
        /// Compared with a strict greater-than: with exactly 5 MB free the save is refused and the
        /// insufficient-space alert is shown, while 6 MB lets it proceed.
        /// </summary>
        private const int _minimalFreeDiskSpaceForSavingScreenshotInMegabytes = 5;

        private ICameraRollService _cameraRollService;
        private IFileSystemService _fileSystemService;
        private IAlertService _alertService;

        public DiskUsageAwareCameraRollService(ICameraRollService cameraRollService, IFileSystemService fileSystemService, IAlertService alertService)
        {
            _cameraRollService = cameraRollService;
            _fileSystemService = fileSystemService;
            _alertService = alertService;
        }

        /// <summary>
        /// With a null image nothing happens: no disk check, no alert and no onFinished call.
        /// </summary>
        public void SaveImageToCameraRoll(Image image, Action onFinished)
        {
            if (image != null)
            {
                if (_fileSystemService.GetFreeDiskSpaceInMegabytes() > _minimalFreeDiskSpaceForSavingScreenshotInMegabytes)
                {
                    // The three lambdas are, in order, the success, general-error and
                    // permission-error outcomes of the write.
                    _cameraRollService.WriteImageToCameraRoll(image, () =>
                        {
                            _alertService.ShowInfoAlert(I18nProvider.GetString("common_success"),
                                I18nProvider.GetString("camera_roll_save_success"));
                            if (onFinished != null)
                            {
                                onFinished();
                            }
                        }, () =>
                        {
                            _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                I18nProvider.GetString("camera_roll_save_error"));
                            if (onFinished != null)
                            {
                                onFinished();
                            }
                        }, () =>
                        {
                            _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                I18nProvider.GetString("camera_roll_save_permission_error"));
                            if (onFinished != null)
                            {
                                onFinished();
                            }
                        });
                }
                else
                {
                    _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"), I18nProvider.GetString("camera_roll_save_disk_space_insufficient"));
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least one of image and video; with both null nothing happens and onFinished is
        /// not called. The disk check here covers the video paths. The image-only branch repeats it
        /// inside SaveImageToCameraRoll.
        /// </summary>
        public void SaveImageAndVideoToCameraRoll(Image image, Uri videoUrl, Action onFinished)
        {
            if (image != null || videoUrl != null)
            {
                if (_fileSystemService.GetFreeDiskSpaceInMegabytes() > _minimalFreeDiskSpaceForSavingScreenshotInMegabytes)
                {
                    // With both present, the image write's success callback starts the video
                    // write. Only one success alert appears, worded for image and video, and only
                    // after both are saved. If the video write then fails, the image stays saved,
                    // but the user sees only the error alert.
                    if (image != null && videoUrl != null)
                    {
                        _cameraRollService.WriteImageToCameraRoll(image, () =>
                        {
                            _cameraRollService.WriteVideoToCameraRoll(videoUrl, () =>
                                {
                                    _alertService.ShowInfoAlert(I18nProvider.GetString("common_success"),
                                        I18nProvider.GetString("camera_roll_imageandvideo_save_success"));
                                    if (onFinished != null)
                                    {
                                        onFinished();
                                    }
                                }, () =>
                                {
                                    _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                        I18nProvider.GetString("camera_roll_save_error"));
                                    if (onFinished != null)
                                    {
                                        onFinished();
                                    }
                                }, () =>
                                {
                                    _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                        I18nProvider.GetString("camera_roll_save_permission_error"));
                                    if (onFinished != null)
                                    {
                                        onFinished();
                                    }
                                });
                        }, () =>
                        {
                            // The image failed, so the video is never attempted.
                            _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                I18nProvider.GetString("camera_roll_save_error"));
                            if (onFinished != null)
                            {
                                onFinished();
                            }
                        }, () =>
                        {
                            _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                I18nProvider.GetString("camera_roll_save_permission_error"));
                            if (onFinished != null)
                            {
                                onFinished();
                            }
                        });
                    }
                    else if (image != null)
                    {
                        // Delegates to the image-only path, which shows the image success message
                        // and calls onFinished itself.
                        SaveImageToCameraRoll(image, onFinished);
                    }
                    else
                    {
                        // Video only: the same three outcomes as the image path, with a
                        // video-specific success message.
                        _cameraRollService.WriteVideoToCameraRoll(videoUrl, () =>
                            {
                                _alertService.ShowInfoAlert(I18nProvider.GetString("common_success"),
                                    I18nProvider.GetString("camera_roll_video_save_success"));
                                if (onFinished != null)
                                {
                                    onFinished();
                                }
                            }, () =>
                            {
                                _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                    I18nProvider.GetString("camera_roll_save_error"));
                                if (onFinished != null)
                                {
                                    onFinished();
                                }
                            }, () =>
                            {
                                _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                                    I18nProvider.GetString("camera_roll_save_permission_error"));
                                if (onFinished != null)
                                {
                                    onFinished();
                                }
                            });
                    }
                }
                else
                {
                    // Not enough space: one alert and onFinished, with nothing written.
                    _alertService.ShowInfoAlert(I18nProvider.GetString("common_error"),
                        I18nProvider.GetString("camera_roll_save_disk_space_insufficient"));
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                }
            }
        }
    }
}
