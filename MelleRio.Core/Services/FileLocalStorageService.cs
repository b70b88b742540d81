/*
 * Stores the user, the site list, each site's cameras and the events as JSON files through the
 * MvvmCross file store and JSON converter. Every write first records its file name in a list kept
 * in user preferences, so DeleteLocalFiles can remove every file written so far. Each kind of data
 * has its own lock object, so reads and writes of one kind run one at a time while different kinds
 * do not block each other. Reads of a missing file return the type's default value instead of
 * throwing.
 */
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.File;
using QuasaDex.Core.UserPreferences;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelleRio.Core
{
    public class FileLocalStorageService : ILocalStorageService
    {
        /// <summary>
        /// String constants act as the lock objects, one per kind of data.
        /// </summary>
        private const string UserLock = "UserLock";
        private const string SiteLock = "SiteLock";
        private const string CameraLock = "CameraLock";
        private const string EventLock = "EventLock";

        private readonly IMvxFileStore _fileStore;
        private readonly IMvxJsonConverter _jsonConverter;
        private readonly IUserPreferencesService _userPreferencesService;
        /// <summary>
        /// This value is both the preferences key for the list of written files and the lock that
        /// guards updates to that list.
        /// </summary>
        private const string _fileListPreferencesKey = "fileListPreferencesKey";

        public FileLocalStorageService(IMvxFileStore fileStore, IMvxJsonConverter jsonConverter, IUserPreferencesService userPreferencesService)
        {
            _fileStore = fileStore;
            _jsonConverter = jsonConverter;
            _userPreferencesService = userPreferencesService;
        }

        private string GetUserFileName()
        {
            return "user.json";
        }

        public Task WriteUser(User user)
        {
            
            // Only the user write runs on the thread pool and returns a task. The other writes run
            // synchronously on the caller's thread.
            return Task.Run(() =>
                {
                    lock (UserLock)
                    {
                        var filename = GetUserFileName();
                        // The file name is bookmarked before the file is written, so it is listed
                        // for deletion even if the write then fails.
                        BookmarkInFileList(filename);
                        SaveToFile(user, filename);
                    }
                });
        }

        private User ReadUser()
        {
            lock (UserLock)
            {
                return ReadFromFile<User>(GetUserFileName());
            }
        }

        public User GetUser()
        {
            return ReadUser();
        }

        private string GetSitesFileName()
        {
            return "sites.json";
        }

        public void WriteSites(IList<Site> sites)
        {
            lock (SiteLock)
            {
                var filename = GetSitesFileName();
                BookmarkInFileList(filename);
                SaveToFile(sites, filename);
            }
        }

        public IList<Site> ReadSites()
        {
            lock (SiteLock)
            {
                return ReadFromFile<List<Site>>(GetSitesFileName());
            }
        }

        private string GetCamerasFileName(Site site)
        {
            // A site with SiteId 7 maps to cameras_7.json, giving each site its own file.
            return "cameras_" + site.SiteId + ".json";
        }

        public void WriteCameras(Site site, IList<Camera> cameras)
        {
            lock (CameraLock)
            {
                var filename = GetCamerasFileName(site);
                BookmarkInFileList(filename);
                SaveToFile(cameras, filename);
            }
        }

        public IList<Camera> ReadCameras(Site site)
        {
            lock (CameraLock)
            {
                return ReadFromFile<List<Camera>>(GetCamerasFileName(site));
            }
        }

        public Camera GetCamera(Site site, string videoInputId)
        {
            lock (CameraLock)
            {
                // ReadCameras takes CameraLock again on the same thread, which works because
                // Monitor locks are reentrant.
                IList<Camera> cameras = ReadCameras(site);
                if (cameras != null)
                {
                    // Cameras with a null VideoInputId never match. The result is null when no
                    // camera has the given id.
                    return cameras.FirstOrDefault(camera => 
                        {
                            var cameraId = camera.VideoInputId;
                            if (cameraId != null)
                            {
                                return cameraId.Equals(videoInputId);
                            }
                            return false;
                        });
                }
                return null;
            }
        }

        private string GetEventsFileName()
        {
            return "events.json";
        }

        public void WriteEvents(IList<EventItem> events)
        {
            lock (EventLock)
            {
                var filename = GetEventsFileName();
                BookmarkInFileList(filename);
                SaveToFile(events, filename);
            }
        }

        public IList<EventItem> ReadEvents()
        {
            lock (EventLock)
            {
                return ReadFromFile<IList<EventItem>>(GetEventsFileName());
            }
        }

        private void BookmarkInFileList(string filename)
        {
            lock(_fileListPreferencesKey) {
                // The list is read, extended and written back inside one lock, so concurrent
                // writes of different kinds do not lose each other's entries. It is written back
                // even when the name was already present.
                var fileList = _userPreferencesService.GetList(_fileListPreferencesKey, new List<string>());
                if (! fileList.Contains(filename))
                {
                    fileList.Add(filename);
                }
                _userPreferencesService.PutList(_fileListPreferencesKey, fileList);
            }
        }

        private void SaveToFile(object data, string filename)
        {
            var dataAsString = _jsonConverter.SerializeObject(data);
            // Each write replaces the whole file with the newly serialized data.
            _fileStore.WriteFile(filename, dataAsString);
        }

        private T ReadFromFile<T>(string filename)
        {
            string dataAsString = null;
            // A file that cannot be read yields default(T), which is null for the list and User
            // types used here.
            if (_fileStore.TryReadTextFile(filename, out dataAsString))
            {
                return _jsonConverter.DeserializeObject<T>(dataAsString);
            }
            else
            {
                return default(T);
            }
        }

        public Task DeleteLocalFiles()
        {
            return Task.Run(() => 
                {
                    // Every name ever bookmarked is deleted. No data lock is taken while deleting.
                    var fileList = _userPreferencesService.GetList(_fileListPreferencesKey, new List<string>());
                    foreach (var filenameToDelete in fileList)
                    {
                        _fileStore.DeleteFile(filenameToDelete);
                    }
                });
        }
    }
}
