/*
 * Drives the site map. It splits sites into those with coordinates and those at (0,0), publishes
 * messages that fit the map to valid locations and toggle the locate-site button, and keeps the
 * last map zoom, center and span in user preferences. On each appearance it shows the service's
 * current sites, then refreshes them, and both results pass through HandleSiteList. A
 * LocateNewSiteMessage places the matching unlocated site at the last reported map center, saves
 * it through the location service and moves it to the located list. The locate subscription stays
 * alive while the locate-site screen is shown, which _willShowLocateSiteModel tracks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuasaDex.Core.Localization;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.ObjectModel;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.WebBrowser;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using System.Threading;
using QuasaDex.Core;
using QuasaDex.Core.UserPreferences;
using Newtonsoft.Json;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Platform;

namespace MelleRio.Core
{
  public class SitesMapViewModel : AbstractSiteLocatingViewModel
  {
    /// <summary>
    /// Published with the coordinates the map view should fit into its visible region.
    /// </summary>
    public class ZoomMapAllSitesToVisibleMessage : MvxMessage
    {
      public IList<GeoCoordinate> SiteLocations;

      public ZoomMapAllSitesToVisibleMessage(object sender, IList<GeoCoordinate> validLocations)
        : base(sender)
      {
        SiteLocations = validLocations;
      }
    }

    #region properties
    private readonly ISiteDataService _siteDataService;
    private readonly ISiteLocationService _siteLocationService;
    private IUserPreferencesService _preferencesService;

    private ObservableCollection<Site> _sitesWithLocation = new ObservableCollection<Site>();
    private ObservableCollection<Site> _sitesWithoutLocation = new ObservableCollection<Site>();

    private MvxSubscriptionToken _locateSiteMessageToken;

    private IMvxBundle currentZoomBundle;

    /// <summary>
    /// Read from preferences on Start and on every appearance, and written back when the view
    /// disappears.
    /// </summary>
    public float LastMapZoom { get; set; }

    public float LastMapCenterLatitude { get; set; }
    public float LastMapCenterLongitude { get; set; }

    public float LastMapSpanLatitudeDelta { get; set; }
    public float LastMapSpanLongitudeDelta { get; set; }
    #endregion

    #region public methods

    public SitesMapViewModel(ISiteDataService siteDataService, ISiteLocationService siteLocationService, IUserPreferencesService userPreferencesService)
    {
      _siteDataService = siteDataService;
      _siteLocationService = siteLocationService;
      _preferencesService = userPreferencesService;


    }

    #region view model life cycle

    public override void Start()
    {
      base.Start();

      // Each value falls back to 0 when its key has not been stored yet.
      LastMapZoom = _preferencesService.GetFloat(LastMapZoomKey, 0);

      LastMapCenterLatitude = _preferencesService.GetFloat(LastMapCenterLatitudeKey, 0);
      LastMapCenterLongitude = _preferencesService.GetFloat(LastMapCenterLongitudeKey, 0);

      LastMapSpanLatitudeDelta = _preferencesService.GetFloat(LastMapSpanLatitudeDeltaKey, 0);
      LastMapSpanLongitudeDelta = _preferencesService.GetFloat(LastMapSpanLongitudeDeltaKey, 0);
    }

    public override void OnViewModelWillAppear()
    {
      base.OnViewModelWillAppear();

      LastMapZoom = _preferencesService.GetFloat(LastMapZoomKey, 0);

      LastMapCenterLatitude = _preferencesService.GetFloat(LastMapCenterLatitudeKey, 0);
      LastMapCenterLongitude = _preferencesService.GetFloat(LastMapCenterLongitudeKey, 0);

      LastMapSpanLatitudeDelta = _preferencesService.GetFloat(LastMapSpanLatitudeDeltaKey, 0);
      LastMapSpanLongitudeDelta = _preferencesService.GetFloat(LastMapSpanLongitudeDeltaKey, 0);

      // Cleared here so the next disappearance unsubscribes, unless a locate screen is opened
      // again first.
      _willShowLocateSiteModel = false;
      StartMonitoringLocateNewSiteMessage();

      UpdateSites();
    }

    public override void OnViewModelWillDisappear()
    {
      base.OnViewModelWillDisappear();

      // The map state is saved before any unsubscribe so the next appearance restores it.
      _preferencesService.PutFloat(LastMapZoomKey, LastMapZoom);

      _preferencesService.PutFloat(LastMapCenterLatitudeKey, LastMapCenterLatitude);
      _preferencesService.PutFloat(LastMapCenterLongitudeKey, LastMapCenterLongitude);

      _preferencesService.PutFloat(LastMapSpanLatitudeDeltaKey, LastMapSpanLatitudeDelta);
      _preferencesService.PutFloat(LastMapSpanLongitudeDeltaKey, LastMapSpanLongitudeDelta);


      // When leaving for the locate-site screen, the subscription is kept so the message that
      // screen sends still reaches OnLocateNewSite.
      if (!_willShowLocateSiteModel)
      {
        StopMonitoringLocateNewSiteMessage();
      }
    }

    protected override void OnApplicationWillEnterForegroundMessage(ApplicationWillEnterForegroundMessage message)
    {
      base.OnApplicationWillEnterForegroundMessage(message);

      UpdateSites();
    }
    #endregion

    private void UpdateSites()
    {
      // The service's current list is shown first; RefreshSites then calls OnSucceeded, which
      // replaces it with the fresh list.
      HandleSiteList(_siteDataService.Sites);

      _siteDataService.RefreshSites(OnSucceeded, OnFailed);
    }

    /// <summary>
    /// Map segment title, looked up from localized strings.
    /// </summary>
    public string Title
    {
      get
      {
        return I18nProvider.GetString("site_segment_map");
      }
    }

    /// <summary>
    /// The setter raises a change notification so the bound map picks up a replaced collection.
    /// </summary>
    public ObservableCollection<Site> SitesWithLocation
    {
      get
      {
        return _sitesWithLocation;
      }
      set
      {
        _sitesWithLocation = value;
        RaisePropertyChanged(() => SitesWithLocation);
      }
    }

    public ObservableCollection<Site> SitesWithoutLocation
    {
      get
      {
        return _sitesWithoutLocation;
      }
      set
      {
        _sitesWithoutLocation = value;
        RaisePropertyChanged(() => SitesWithoutLocation);
      }
    }

    private void OnSucceeded(IList<Site> list)
    {
      HandleSiteList(list);
    }

    /// <summary>
    /// Partitions sites by coordinates. A site at (0, 0) counts as unlocated, while one at (0, 10)
    /// counts as located because only both being zero excludes it. New collections are built off
    /// the main thread and then swapped in on it.
    /// </summary>
    private void HandleSiteList(IList<Site> list)
    {
      ObservableCollection<Site> sitesWithoutLocation = new ObservableCollection<Site>();
      ObservableCollection<Site> sitesWithLocation = new ObservableCollection<Site>();
      
      foreach (Site site in list)
      {
        if (site.Latitude == 0 && site.Longitude == 0)
        {
          sitesWithoutLocation.Add(site);
        }
        else
        {
          sitesWithLocation.Add(site);
        }
      }
      
      // The collections currently exposed are captured into locals, so the finally block exits the
      // same objects it entered even after the properties are replaced. Exit runs in the reverse
      // order of Enter.
      var lockedSitesWithoutLocation = SitesWithoutLocation;
      var lockedSitesWithLocation = SitesWithLocation;
      try
      {
        Monitor.Enter(lockedSitesWithoutLocation);
        Monitor.Enter(lockedSitesWithLocation);

        var dispatcher = Mvx.Resolve<IMvxMainThreadDispatcher>();
        dispatcher.RequestMainThreadAction(() =>
        {
          SitesWithoutLocation = sitesWithoutLocation;
          SitesWithLocation = sitesWithLocation;

          // Only located sites whose coordinates pass GeoCoordinate.IsValid are sent for map
          // fitting.
          var validLocations = SitesWithLocation
                                .Select(x => new GeoCoordinate(x.Latitude, x.Longitude)) 
                                .Where(x => x.IsValid)
                                .ToList();

          // update the locateSiteButton btn
          var messenger = Mvx.Resolve<IMvxMessenger>();
          // Publishes the current list of unlocated sites so the locate-site button can be shown
          // or hidden.
          messenger.Publish(new SetLocateSiteButtonHiddenMessage(this, SitesWithoutLocation.ToList()));

          // Fit the map to these sites
          messenger.Publish(new ZoomMapAllSitesToVisibleMessage(this, validLocations));

          // The handler is attached to the newly assigned collection, so removals made by
          // OnLocateNewSite republish the button message.
          SitesWithoutLocation.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
          {
            messenger.Publish(new SetLocateSiteButtonHiddenMessage(this, SitesWithoutLocation.ToList()));
          };
        });
      }
      finally
      {
        Monitor.Exit(lockedSitesWithLocation);
        Monitor.Exit(lockedSitesWithoutLocation);
      }
    }

    private void OnFailed(System.Exception exception)
    {
      Mvx.Error("Error: {0}", exception);
    }

    #region locating sites with GPS
    private void StartMonitoringLocateNewSiteMessage()
    {
      var messenger = Mvx.Resolve<IMvxMessenger>();
      // still subscribed when coming back from the locate site screen
      if (_locateSiteMessageToken == null)
        _locateSiteMessageToken = messenger.Subscribe<LocateNewSiteMessage>(OnLocateNewSite);
    }

    private void StopMonitoringLocateNewSiteMessage()
    {
      if (_locateSiteMessageToken != null)
      {
        var messenger = Mvx.Resolve<IMvxMessenger>();
        messenger.Unsubscribe<LocateNewSiteMessage>(_locateSiteMessageToken);
        _locateSiteMessageToken = null;
      }
    }

    private void OnLocateNewSite(LocateNewSiteMessage message)
    {
      // The null-conditional compare yields false for a site whose SiteId is null, so such sites
      // never match.
      var siteWithoutLocation = SitesWithoutLocation.FirstOrDefault(site => site.SiteId?.Equals(message.Site.SiteId) == true);
      if (siteWithoutLocation != null)
      {
        SitesWithoutLocation.Remove(siteWithoutLocation);

        // Uses the last center reported through MapCenterDidChange; before any report, both values
        // are 0.
        siteWithoutLocation.Latitude = _mapCenterLatitude;
        siteWithoutLocation.Longitude = _mapCenterLongitude;
        // That overload sends the location to the service and only logs the result. The call below
        // sends it again and, on success, adds the site to SitesWithLocation on the main thread.
        // On failure, the site remains in neither list.
        SiteLocationDidChange(siteWithoutLocation);

        _siteLocationService.UpdateLocationForSite(siteWithoutLocation,
              () => {
                Mvx.Trace("Success: UpdateLocationForSite ()");
                var uiDispatcher = Mvx.Resolve<IMvxMainThreadDispatcher>();
                uiDispatcher.RequestMainThreadAction(() =>
                {
                  SitesWithLocation.Add(siteWithoutLocation);
                });
              },
              (exception) => {
                Mvx.Error("Error: {0}", exception);
              });
      }
    }
    #endregion
    #region detail view model

    public void ShowSiteDetail(string siteId)
    {
      ShowViewModel<CameraListViewModel>(new
      {
        siteId = siteId
      });
    }

    /// <summary>
    /// Builds a request whose parameter bundle carries the siteId and whose presentation bundle
    /// carries the popover frame as strings. Tablets get SiteDetailViewModel, and other devices get
    /// CameraListViewModel.
    /// </summary>
    public void ShowPopover(Site site, float originX, float originY, float width, float height)
    {
      var viewDispatcher = Mvx.Resolve<IMvxViewDispatcher>();

      var parameterValuesObject = new
      {
        siteId = site.SiteId
      };

      IDictionary<string, string> dictionary = parameterValuesObject.ToSimplePropertyDictionary();

      Dictionary<string, string> presentationBundleValues = new Dictionary<string, string>();
      presentationBundleValues.Add("originX", originX.ToString());
      presentationBundleValues.Add("originY", originY.ToString());
      presentationBundleValues.Add("width", width.ToString());
      presentationBundleValues.Add("height", height.ToString());
      
      Type viewModel = null;
      if (Mvx.Resolve<IPlatformService>().IsTablet == true)
      {
        viewModel = typeof(SiteDetailViewModel);
      }
      else
      {
        viewModel = typeof(CameraListViewModel);
      }

      var showViewModelRequest = new MvxViewModelRequest(viewModel, 
                                                         new MvxBundle(dictionary), 
                                                         new MvxBundle(presentationBundleValues), null);
      viewDispatcher.ShowViewModel(showViewModelRequest);
    }
    #endregion

    #region update site

    /// <summary>
    /// Scans the located sites linearly; if several share the id, the last one found is updated.
    /// </summary>
    public void SiteLocationDidChange(string siteId, float latitude, float longitude)
    {
      Site site = null;
      foreach (var item in _sitesWithLocation)
      {
        if (item.SiteId == siteId)
        {
          site = item;
        }
      }

      site.Latitude = latitude;
      site.Longitude = longitude;

      SiteLocationDidChange(site);
    }

    public void SiteLocationDidChange(Site site)
    {
      _siteLocationService.UpdateLocationForSite(site,
            () => {
              Mvx.Trace("Success: UpdateLocationForSite ()");
            },
            (exception) => {
              Mvx.Error("Error: {0}", exception);
            });
    }
    #endregion

    #region map
    /// <summary>
    /// Written by MapCenterDidChange as the map moves, and read when a site is located.
    /// </summary>
    private float _mapCenterLatitude;
    private float _mapCenterLongitude;
    public void MapCenterDidChange(float latitude, float longitude)
    {
      _mapCenterLatitude = latitude;
      _mapCenterLongitude = longitude;
    }
    #endregion

    #region user preferences
    /// <summary>
    /// Preference keys under which the map view state is stored between appearances.
    /// </summary>
    private const string LastMapZoomKey = "LastMapZoomKey";

    private const string LastMapCenterLatitudeKey = "LastMapCenterLatitudeKey";
    private const string LastMapCenterLongitudeKey = "LastMapCenterLongitudeKey";

    private const string LastMapSpanLatitudeDeltaKey = "LastMapSpanLatitudeDeltaKey";
    private const string LastMapSpanLongitudeDeltaKey = "LastMapSpanLongitudeDeltaKey";
    #endregion

    /// <summary>
    /// The flag is set before the base class shows the locate screen so the coming disappearance
    /// keeps the LocateNewSiteMessage subscription.
    /// </summary>
    protected override void ShowLocateSiteViewModel(float originX)
    {
      _willShowLocateSiteModel = true;
      base.ShowLocateSiteViewModel(originX);
    }

    /// <summary>
    /// True between requesting the locate-site screen and the next appearance of this view model.
    /// </summary>
    private bool _willShowLocateSiteModel;
    #endregion
  }
}
