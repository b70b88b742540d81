/*
 * Keeps an in-memory map from each site to its cameras. The map is filled lazily from local
 * storage on first access and updated by refreshes from the camera network service. A per-site
 * refresh fetches the cameras, writes them to storage, replaces the map entry, calls the caller's
 * success callback and then publishes a CameraDataRefreshedMessage. Single-camera and multi-camera
 * refreshes find each camera's site through the map and hand off to the per-site refresh. Reset
 * drops the map so the next access reloads it from storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace MelleRio.Core
{
	/// <summary>
	/// Handles monitor camera data, i.e. loads and caches cameras per site and communicates with network service and local storage.
	/// </summary>
	public class CameraDataService : ICameraDataService
	{
		private ISiteDataService _siteDataService;
		private ICameraService _cameraService;
		private ILocalStorageService _localStorageService;

		/// <summary>
		/// Null until the first read through SiteToCameras. Sites with no stored cameras have no
		/// entry.
		/// </summary>
		private IDictionary<Site, IList<Camera>> _siteToCameras;


		#region Lifecycle

		public CameraDataService(ISiteDataService siteDataService, ICameraService cameraService, ILocalStorageService localStorageService)
		{
			_siteDataService = siteDataService;
			_cameraService = cameraService;
			_localStorageService = localStorageService;
		}

		#endregion

		#region Data sources

		private IDictionary<Site, IList<Camera>> SiteToCameras
		{
			get
			{
				if (_siteToCameras == null)
				{
					// ReadAllCameras runs before the exchange, so concurrent first readers may
					// each read storage. Only the first result is kept, and every caller then
					// returns that same dictionary.
					System.Threading.Interlocked.CompareExchange(ref _siteToCameras, ReadAllCameras(), null);
				}
				return _siteToCameras;
			}
		}

		#endregion

		#region Interface implementations for ICameraDataService

		public IList<Camera> GetCamerasForSite(Site site)
		{
			IList<Camera> cameras;
			if (SiteToCameras.TryGetValue(site, out cameras))
			{
				return cameras;
			}
			// An unknown site yields a fresh empty list rather than null, so callers can enumerate
			// the result without checking.
			return new List<Camera>();
		}

		public Task<IList<Camera>> GetCamerasForSiteAsync(Site site)
		{
			return Task.Run(() => GetCamerasForSite(site));
		}

		public Camera GetCameraForSiteAndVideoInputId(Site site, string videoInputId)
		{
			return GetCamerasForSite(site).FirstOrDefault(camera => camera.VideoInputId.Equals(videoInputId));
		}

		public Site GetSiteForCamera(Camera camera)
		{
			// Scans every site's list, so the cost grows with the total number of cameras. Returns
			// null when no site holds the camera.
			return SiteToCameras.Keys.FirstOrDefault(site => GetCamerasForSite(site).Contains(camera));
		}
		#endregion

		#region Interface implementations for ICameraRefreshService

		public void RefreshCamerasForSite(Site site)
		{
			RefreshCamerasForSite(site, null, null);
		}

		/// <summary>
		/// Storage is written before the map entry is replaced and before subscribers are notified,
		/// so a reader reacting to the message already finds the new list. Any exception from the
		/// fetch, the write or the success callback goes to onError, and is dropped when onError is
		/// null.
		/// </summary>
		public async Task RefreshCamerasForSite(Site site, Action<IList<Camera>> onSucceeded, Action<Exception> onError)
		{
			try
			{
				var cameras = await _cameraService.GetCameras(site.SiteId);

				await WriteCamerasForSite(site, cameras);

				SiteToCameras[site] = cameras;

				if (onSucceeded != null)
				{
					onSucceeded(cameras);
				}

				NotifyDataHasBeenRefreshed(site, cameras);
			}
			catch (Exception exception)
			{
				if (onError != null)
				{
					onError(exception);
				}
			}
		}

		public void RefreshCamera(Camera camera)
		{
			RefreshCamera(camera, null, null);
		}

		public Task RefreshCamera(Camera camera, Action<Camera> onSucceeded, Action<Exception> onError)
		{
			var site = GetSiteForCamera(camera);

			return RefreshCamerasForSite(site, cameras =>
			{
				// IndexOf relies on Camera equality, so the element passed on is the freshly
				// fetched instance that matches the caller's camera.
				var index = cameras.IndexOf(camera);
				if (index != -1)
				{
					if (onSucceeded != null)
					{
						onSucceeded(cameras[index]);
					}
				}
				else
				{
					Mvx.Error("Original camera not included in request for cameras of its site");
				}
			},
			exception =>
			{
				if (onError != null)
				{
					onError(exception);
				}
			});
		}

		public void RefreshCameras(IList<Camera> cameras)
		{
			// Tracks sites already handled, so three cameras on one site trigger a single refresh
			// instead of three.
			var refreshedSites = new List<Site>();

			foreach (var camera in cameras)
			{
				var site = GetSiteForCamera(camera);

				if (!refreshedSites.Contains(site))
				{
					refreshedSites.Add(site);

					// The returned task is not awaited, so refreshes for different sites run at
					// the same time.
					RefreshCamerasForSite(site);
				}
			}
		}

		#endregion

		#region Other methods

		public void Reset()
		{
			_siteToCameras = null;
		}

		#endregion

		#region Data notification

		private void NotifyDataHasBeenRefreshed(Site site, IList<Camera> cameras)
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			messenger.Publish(new CameraDataRefreshedMessage(this, site, cameras));
		}

		#endregion

		#region Data loading and writing

		private IDictionary<Site, IList<Camera>> ReadAllCameras()
		{
			// A concurrent dictionary lets refresh continuations assign entries while other
			// threads read the map.
			var dictionary = new System.Collections.Concurrent.ConcurrentDictionary<Site, IList<Camera>>();

			var sites = _siteDataService.Sites;
			foreach (var site in sites)
			{
				var cameras = ReadCamerasForSite(site);
				// A null read means nothing is stored for that site. The site then gets no entry,
				// and later lookups fall back to an empty list.
				if (cameras != null)
				{
					dictionary[site] = cameras;
				}
			}
			return dictionary;
		}

		private IList<Camera> ReadCamerasForSite(Site site)
		{
			return _localStorageService.ReadCameras(site);
		}

		private Task WriteCamerasForSite(Site site, IList<Camera> cameras)
		{
			return Task.Run(() =>
			{
				_localStorageService.WriteCameras(site, cameras);
			});
		}

		#endregion

	}
}
