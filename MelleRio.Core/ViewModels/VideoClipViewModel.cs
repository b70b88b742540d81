using System;
using Cirrious.CrossCore;

namespace MelleRio.Core
{
    /// <summary>
    /// Plays the clip of an event: downloads it (with the login's credentials) and hands the local file to the player.
    /// </summary>
    public class VideoClipViewModel : MelleRioViewModel
    {
        private readonly IDownloadService _downloadService;

        private string _videoUrl;

        public VideoClipViewModel(IDownloadService downloadService)
        {
            _downloadService = downloadService;
        }

        /// <summary>
        /// A null or empty url does nothing, and VideoUrl stays null. A url that is not absolute
        /// makes new Uri throw.
        /// </summary>
        public void Init(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // On success VideoUrl becomes the local file's absolute uri. On failure the error
                // is only logged and VideoUrl keeps its old value.
                _downloadService.LoadVideoFileFromUrl(new Uri(url), "video", true,
                    (video, downloadUrl) => VideoUrl = video.FileUrl.AbsoluteUri,
                    exception => Mvx.Error("VideoClipViewModel LoadVideoFileFromUrl exception: " + exception));
            }
        }

        /// <summary>
        /// The local file of the clip, once downloaded.
        /// </summary>
        public string VideoUrl
        {
            get { return _videoUrl; }
            private set
            {
                _videoUrl = value;
                RaisePropertyChanged(() => VideoUrl);
            }
        }
    }
}
