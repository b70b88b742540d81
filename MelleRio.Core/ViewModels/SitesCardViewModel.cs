/*
 * Drives the sites card screen. It shows each site as a SiteCameraGroup with up to three cameras
 * and keeps the image update and polling services pointed at those cameras. Start fills the list
 * synchronously from cached sites and cameras. When the view appears, it subscribes to site
 * refresh messages and refreshes sites from the network; returning to the foreground does both the
 * cache load and the network load. A site refresh starts one camera refresh per site, and the list
 * is rebuilt in the site list's order once every site has reported success or failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using QuasaDex.Core;
using QuasaDex.Core.Localization;

namespace MelleRio.Core
{
	/// <summary>
	/// ViewModel of the sites card screen.
	/// </summary>
	public class SitesCardViewModel : AbstractSiteCameraGroupCollectionViewPresentingViewModel
	{
		/// <summary>
		/// Matches the three camera slots of SiteCameraGroup.
		/// </summary>
		private const int MaxNumberOfCameraImagesInItem = 3;
		private readonly ICameraDataService _cameraDataService;
		private readonly ISiteDataService _siteDataService;

		/// <summary>
		/// Null while not subscribed. It is set when the view appears and cleared when it
		/// disappears.
		/// </summary>
		private MvxSubscriptionToken _refreshedSiteToken;


		#region Lifecycle

		public SitesCardViewModel(
			ISiteDataService siteDataService,
			ICameraDataService cameraDataService,
			ICameraImageUpdateService cameraImageUpdateService,
			IDataPollingService dataPollingService)
			: base(cameraImageUpdateService, dataPollingService)
		{
			_siteDataService = siteDataService;
			_cameraDataService = cameraDataService;
		}

		public override void Start()
		{
			LoadSitesFromCache();
		}

		#endregion

		#region Bindings

		public string Title
		{
			get { return I18nProvider.GetString("sites_list_title"); }
		}

		/// <summary>
		/// Return back to the path where we came from.
		/// </summary>
		public string BackButtonTitle
		{
			get { return I18nProvider.GetString("common_back"); }
		}

		#endregion

		#region Event handling

		public override void OnViewModelWillAppear()
		{
			base.OnViewModelWillAppear();

			StartReceivingRefreshedSiteMessage();
			LoadSites();
		}

		public override void OnViewModelWillDisappear()
		{
			base.OnViewModelWillDisappear();
			StopReceivingRefreshedSiteMessage();
		}

		private void StartReceivingRefreshedSiteMessage()
		{
			var messenger = Mvx.Resolve<IMvxMessenger>();
			_refreshedSiteToken = messenger.Subscribe<SiteDataRefreshedMessage>(message =>
			{
				// Uses the service's current sites, not anything carried in the message.
				UpdateSites(_siteDataService.Sites);
			});
		}

		private void StopReceivingRefreshedSiteMessage()
		{
			if (_refreshedSiteToken != null)
			{
				var messenger = Mvx.Resolve<IMvxMessenger>();
				messenger.Unsubscribe<SiteDataRefreshedMessage>(_refreshedSiteToken);

				_refreshedSiteToken = null;
			}
		}

		protected override void OnApplicationWillEnterForegroundMessage(ApplicationWillEnterForegroundMessage message)
		{
			base.OnApplicationWillEnterForegroundMessage(message);

			LoadSitesFromCache();
			LoadSites();
		}

		#endregion

		#region Data loading

		/// <summary>
		/// Load site and camera data stored in cache.
		/// </summary>
		private void LoadSitesFromCache()
		{
			// Clears the bound collection in place before refilling it from the cache.
			Cameras.Clear();
			var cameras = new List<Camera>();

			foreach (var site in _siteDataService.Sites)
			{
				var allCameras = _cameraDataService.GetCamerasForSite(site);
				// Sites without cached cameras get no group here. UpdateSites, by contrast, adds a
				// group even for an empty camera list, which then shows the no-cameras hint.
				if (allCameras == null || allCameras.Count == 0)
				{
					continue;
				}

				var cams = allCameras.Take(MaxNumberOfCameraImagesInItem).ToList();
				if (cams == null || cams.Count == 0)
				{
					continue;
				}

				Cameras.Add(new SiteCameraGroup(site, cams));
				cameras.AddRange(cams);
			}

			// The polling service receives the same list through the image update service's
			// property.
			_cameraImageUpdateService.Cameras = cameras;
			_dataPollingService.CurrentCameras = _cameraImageUpdateService.Cameras;
		}

		private void UpdateSites(IList<Site> sites)
		{
			var siteCameraGroupDictionary = new Dictionary<Site, List<SiteCameraGroup>>();

			// Counts completions from both the success and the error callbacks. It is shared
			// across callback threads, hence the Interlocked increments.
			var count = 0;
			// With no sites, the loop never runs and no callback fires, so the list is rebuilt
			// empty right away.
			if (sites.Count == 0)
			{
				UpdateCameraList(siteCameraGroupDictionary, sites);
			}
			
			foreach (var site in sites)
			{
				_cameraDataService.RefreshCamerasForSite(site, cams =>
				{
					var cams3 = cams.Take(MaxNumberOfCameraImagesInItem).ToList();
					var groups = new List<SiteCameraGroup>();
					groups.Add(new SiteCameraGroup(site, cams3));

					lock (siteCameraGroupDictionary)
					{
						// Callbacks may run on different threads, so additions to the shared
						// dictionary are locked.
						siteCameraGroupDictionary.Add(site, groups);
					}

					// Only the callback that brings the count up to the number of sites rebuilds
					// the list. With three sites, the third completion triggers it, whether it is
					// a success or an error and whatever order the callbacks arrive in.
					if (System.Threading.Interlocked.Increment(ref count) == sites.Count)
					{
						UpdateCameraList(siteCameraGroupDictionary, sites);
					}
				},
				exception =>
				{
					// A failed site gets no dictionary entry and so no row, but it still counts
					// toward completion.
					Mvx.Trace("Error while loading cameras for site {0}: {1}", site, exception);

					if (System.Threading.Interlocked.Increment(ref count) == sites.Count)
					{
						UpdateCameraList(siteCameraGroupDictionary, sites);
					}
				});
			}
		}

		private void LoadSites()
		{
			_siteDataService.RefreshSites(sites =>
			{
				UpdateSites(sites);
			},
			(exception) =>
			{
				Mvx.Trace("Error while loading sites: {0}", exception);
			});
		}

		private void UpdateCameraList(Dictionary<Site, List<SiteCameraGroup>> dictionary, IList<Site> sortedSites)
		{
			var cameras = new List<Camera>();
			var siteCameraGroups = new ObservableCollection<SiteCameraGroup>();

			// Iterating sortedSites rather than the dictionary keeps the rows in the site list's
			// order, whichever refresh finished first.
			foreach (var site in sortedSites)
			{
				List<SiteCameraGroup> groups;
				if (dictionary.TryGetValue(site, out groups) && groups.Count > 0)
				{
					foreach (var group in groups)
					{
						siteCameraGroups.Add(group);

						if (group.Camera1 != null) { cameras.Add(group.Camera1); }
						if (group.Camera2 != null) { cameras.Add(group.Camera2); }
						if (group.Camera3 != null) { cameras.Add(group.Camera3); }
					}
				}
			}

			// Assigns a new collection in one step instead of adding rows one by one to the bound
			// collection.
			Cameras = siteCameraGroups;

			// Runs after the new collection is assigned, so the polling update sees the rebuilt
			// rows.
			UpdatePollingInformationForVisibleRows();
		}

		#endregion


		public IMvxCommand InfoCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					// The command does nothing unless the app is running on a phone; MapCommand
					// uses the same check.
					if (PlatformService.IsPhone)
					{
						// The info list receives isModal as the string "False".
						ShowViewModel<InfoListViewModel>(new { isModal = false.ToString() });
					}
				});
			}
		}

		public IMvxCommand MapCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					if (PlatformService.IsPhone)
					{
						ShowViewModel<SitesMapViewModel>();
					}
				});
			}
		}
	}
}
