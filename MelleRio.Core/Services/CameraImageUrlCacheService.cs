/*
 * Keeps an in-memory map from each camera to the last URL its image was downloaded from, looked up
 * through Camera's own equality and hash code.
 */
using System;
using System.Collections.Generic;

namespace MelleRio.Core
{
    public class CameraImageUrlCacheService : ICameraImageUrlCacheService
    {
        private IDictionary<Camera, Uri> _downloadUrlDictionary = new Dictionary<Camera, Uri>();

        public CameraImageUrlCacheService()
        {
        }

        public Uri GetDownloadUrlForCamera(Camera camera)
        {
            Uri url;
            if (_downloadUrlDictionary.TryGetValue(camera, out url))
            {
                return url;
            }
            // A camera with no recorded URL yields null.
            return null;
        }

        public void PutDownloadUrlForCamera(Camera camera, Uri url)
        {
            // A null URL is ignored and leaves any earlier entry in place.
            if (url != null)
            {
                // Removing first lets Add replace an existing entry without throwing on a
                // duplicate key.
                if (_downloadUrlDictionary.ContainsKey(camera)) {
                    _downloadUrlDictionary.Remove(camera);
                }
                _downloadUrlDictionary.Add(camera, url);
            }
        }
    }
}
