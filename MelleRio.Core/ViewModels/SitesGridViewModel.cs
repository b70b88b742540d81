/*
 * Builds the grid's flat list of site/camera pairs. On start it shows cached sites, then refreshes
 * the site list and asks the camera service for each site's cameras. Every success or failure
 * callback bumps a shared counter, and the callback that brings it to the site count triggers one
 * rebuild. The rebuild runs on the main thread, orders pairs by the site list rather than by
 * callback arrival, replaces Cameras and refreshes polling. While the view is visible, a
 * site-refreshed message re-runs this with the service's current sites, and returning to the
 * foreground reloads from the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using QuasaDex.Core;
using QuasaDex.Core.Localization;
using QuasaDex.Resources.Core;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace MelleRio.Core
{
  public partial class SitesGridViewModel : AbstractSiteCameraPairCollectionViewPresentingViewModel
  {
    private readonly ISiteDataService _siteDataService;
    private readonly ICameraDataService _cameraDataService;

    /// <summary>
    /// Set while the view is visible and null otherwise, so the stop method can be called when
    /// nothing is subscribed.
    /// </summary>
    private MvxSubscriptionToken _refreshedSiteToken;

    public SitesGridViewModel(ISiteDataService siteDataService, ICameraDataService cameraDataService, ICameraImageUpdateService cameraImageUpdateService, IDataPollingService dataPollingService) : base(cameraImageUpdateService, dataPollingService)
    {
      _siteDataService = siteDataService;
      _cameraDataService = cameraDataService;
    }

    #region view model life cycle

    /// <summary>
    /// The cache load is awaited first so cached sites appear at once; the refresh in LoadSites
    /// reports through a callback and later replaces that list.
    /// </summary>
    public override async void Start()
    {
      // start with the cached sites
      await LoadSitesFromCache();

      // load the sites
      LoadSites();
    }

    public override void OnViewModelWillAppear()
    {
      base.OnViewModelWillAppear();

      StartReceivingRefreshedSiteMessage();
    }

    public override void OnViewModelWillDisappear()
    {
      base.OnViewModelWillDisappear();

      StopReceivingRefreshedSiteMessage();
    }

    private void StartReceivingRefreshedSiteMessage()
    {
      var messenger = Mvx.Resolve<IMvxMessenger>();

      // The handler ignores the message contents and rebuilds from the site service's current
      // Sites list.
      _refreshedSiteToken = messenger.Subscribe<SiteDataRefreshedMessage>((message) =>
      {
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

      LoadSites();
    }
    #endregion

    #region loading
    /// <summary>
    /// With three sites where two load and one fails, the counter still reaches 3 on whichever
    /// callback arrives last, and the dictionary then holds only the two loaded sites. The failed
    /// site adds no pairs.
    /// </summary>
    private void UpdateSites(IList<Site> sites)
    {
      var dictionary = new Dictionary<Site, List<SiteCameraPair>>();
      var completed = 0;
      // With no sites, no camera callback would ever fire, so the list is rebuilt here, and it
      // ends up empty.
      if (sites.Count == 0)
      {
        UpdateCameraList(dictionary, sites);
      }
      foreach (var site in sites)
      {
        _cameraDataService.RefreshCamerasForSite(site, (IList<Camera> cameras) =>
        {
          var pairs = new List<SiteCameraPair>();

          var index = 0;
          foreach (var camera in cameras)
          {
            // The flag is true only for the first camera of each site (index 0).
            var pair = new SiteCameraPair(site, camera, (index == 0));
            pair.Image = _cameraImageUpdateService.RequestLastImage(camera);
            pair.LoadingIndicatorHidden = true;

            pairs.Add(pair);

            index++;
          }

          // Callbacks for different sites may arrive on different threads, so additions to the
          // shared dictionary are serialized.
          lock (dictionary)
          {
            dictionary.Add(site, pairs);
          }

          // Interlocked.Increment returns the new count, so exactly one callback sees the value
          // equal to sites.Count and starts the rebuild.
          if (System.Threading.Interlocked.Increment(ref completed) == sites.Count)
          {
            UpdateCameraList(dictionary, sites);
          }

        },
        (System.Exception exception) =>
        {
          Mvx.Trace("Error while loading cameras for site {0}: {1}", site, exception);

          if (System.Threading.Interlocked.Increment(ref completed) == sites.Count)
          {
            UpdateCameraList(dictionary, sites);
          }
        });
      }
    }

    private void LoadSites()
    {
      _siteDataService.RefreshSites((IList<Site> sites) =>
      {
        UpdateSites(sites);
      },
      (System.Exception exception) =>
      {
        Mvx.Trace("Error while loading sites: {0}", exception);
      });
    }

    private void UpdateCameraList(IDictionary<Site, List<SiteCameraPair>> dictionary, IList<Site> sortedSites)
    {
      // Cameras is bound to the view, so the new collection is built and assigned on the main
      // thread.
      InvokeOnMainThread(() =>
      {
        var newCameras = new List<Camera>();

        var cameras = new ObservableCollection<SiteCameraPair>();
        // Walking sortedSites keeps the grid in site-list order. Sites missing from the
        // dictionary, such as those whose camera load failed, are skipped.
        foreach (var site in sortedSites)
        {
          List<SiteCameraPair> cameraSiteCameraPairs;
          if (dictionary.TryGetValue(site, out cameraSiteCameraPairs))
          {
            if (cameraSiteCameraPairs.Count > 0)
            {
              foreach (var cameraSiteCameraPair in cameraSiteCameraPairs)
              {
                cameras.Add(cameraSiteCameraPair);
                newCameras.Add(cameraSiteCameraPair.Camera);
              }
            }
          }
        }

        // Assigning a new collection replaces the whole grid at once instead of changing items in
        // the bound one.
        Cameras = cameras;

        UpdatePollingInformationForVisibleRows();
      });
    }

    #endregion

    /// <summary>
    /// Each read builds a new command that passes the tapped pair to ShowSiteCameraPairDetail.
    /// </summary>
    public override IMvxCommand SiteCameraPairShowDetailCommand
    {
      get
      {
        return new MvxCommand<SiteCameraPair>(ShowSiteCameraPairDetail);
      }
    }

    private void ShowSiteCameraPairDetail(SiteCameraPair pair)
    {
      // Navigates to the site's camera list with this camera preselected, then requests the camera
      // detail for the same site and video input.
      ShowViewModel<CameraListViewModel>(new
      {
        siteId = pair.Site.SiteId, selectedVideoInputId = pair.Camera.VideoInputId
      });
      ShowViewModel<CameraDetailViewModel>(new
      {
        SiteId = pair.Site.SiteId, VideoInputId = pair.Camera.VideoInputId
      });
    }
  }
}
