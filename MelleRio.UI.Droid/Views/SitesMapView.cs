/*
 * A fragment that hosts a Google map of sites, with markers kept in step with the view model's
 * SitesWithLocation through a marker manager. The fragment forwards its create, resume, pause,
 * low-memory and destroy callbacks to the hosted MapView. The camera position is saved into the
 * view model on pause, view destruction and destruction, and is restored on resume. When no zoom
 * has been saved, the fragment instead subscribes to a message and fits all site locations into
 * view once. Marker taps open a popover, marker drags report new site coordinates, and camera
 * moves report the map center.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using QuasaDex.UI.Droid;
using QuasaDex.Resources.Droid;
using Android.Views.Animations;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	public class SitesMapView : MelleRioFragment,
		GoogleMap.IOnMarkerClickListener, 
		GoogleMap.IOnMarkerDragListener, 
		GoogleMap.IOnCameraChangeListener
	{
		/// <summary>
		/// Stays null when no map was available at view creation.
		/// </summary>
		SiteMarkerManager _sitesMarkerManager;
		/// <summary>
		/// Held from a resume that had no saved zoom until the next stop, which uses it to
		/// unsubscribe.
		/// </summary>
		Cirrious.MvvmCross.Plugins.Messenger.MvxSubscriptionToken _zoomMapAllSitesToVisibleMessageToken;

		/// <summary>
		/// Set on the first fit-all zoom, so later messages to this fragment instance are ignored.
		/// </summary>
		bool _didZoomAllSitesToVisible;

		MapView _mapView;
		GoogleMap _map;

		public new SitesMapViewModel ViewModel
		{
			get { return (SitesMapViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			var view = this.BindingInflate (Resource.Layout.SitesMapView, container, false);

			// Map
			_mapView = view.FindViewById<MapView> (Resource.Id.mapview);
			// MapView needs its OnCreate forwarded with the saved state before it is used.
			_mapView.OnCreate (savedInstanceState);

			try {
				// A missing Google Play services error is swallowed; the map may then be null, and
				// all map setup is skipped.
				MapsInitializer.Initialize (this.Activity);
			} catch (Android.Gms.Common.GooglePlayServicesNotAvailableException) {
			}

			_map = _mapView.Map;

			if (_map != null) {
				_map.SetOnMarkerClickListener (this);
				_map.SetOnMarkerDragListener (this);
				_map.SetOnCameraChangeListener (this);

				this.CreateSiteMarkerManager ();
			}

			// Bindings are made whether or not the marker manager was created.
			this.CreateBindings ();

			return view;
		}

		public override void OnStart ()
		{
			base.OnStart ();
		}

		public override void OnLowMemory ()
		{
		    base.OnLowMemory ();
		    _mapView.OnLowMemory ();
		}

		public override void OnResume ()
		{
			base.OnResume ();
		    _mapView.OnResume ();

			if (_map == null) {
				return;
			}

			// Restore map zoom and center. We don't want to use the mvx UI binding here, because it makes
			// the app way too slow.
			if (ViewModel.LastMapZoom != 0.0f) {
				// A saved zoom of 0.0f stands for "nothing saved"; any other value animates the
				// camera back to the saved center and zoom.
				_map.AnimateCamera (CameraUpdateFactory.NewLatLngZoom (
					new LatLng (ViewModel.LastMapCenterLatitude, ViewModel.LastMapCenterLongitude),
					ViewModel.LastMapZoom));
			} else {
				var messenger = Cirrious.CrossCore.Mvx.Resolve<Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger> ();
				// The token is kept so that OnStop can unsubscribe.
				this._zoomMapAllSitesToVisibleMessageToken =
					messenger.Subscribe<SitesMapViewModel.ZoomMapAllSitesToVisibleMessage>(this.OnZoomMapAllSitesToVisible);
			}
		}

		public override void OnPause ()
		{
			base.OnPause ();
			_mapView.OnPause ();

			// Save map zoom 
			CameraPosition cp = _map != null ? _map.CameraPosition : null;
			// A zero zoom is skipped so it never overwrites a saved position with the "nothing
			// saved" value.
			if (cp != null && cp.Zoom != 0.0f) {
				ViewModel.LastMapZoom = cp.Zoom;
				ViewModel.LastMapCenterLatitude = (float) cp.Target.Latitude;
				ViewModel.LastMapCenterLongitude = (float) cp.Target.Longitude;
			}
		}

		public override void OnDestroy ()
		{
			if (_mapView != null) {
				CameraPosition cp = _map != null ? _map.CameraPosition : null;
				// Repeats the save done in OnPause, using the same zero-zoom rule.
				if (cp != null && cp.Zoom != 0.0f) {
					ViewModel.LastMapZoom = cp.Zoom;
					ViewModel.LastMapCenterLatitude = (float)cp.Target.Latitude;
					ViewModel.LastMapCenterLongitude = (float)cp.Target.Longitude;
				}

				// Forwarded to the MapView before base.OnDestroy runs.
				_mapView.OnDestroy ();
			}
			base.OnDestroy ();
		}

		public override void OnStop ()
		{
			base.OnStop ();

			if (_zoomMapAllSitesToVisibleMessageToken != null) {
				var messenger = Cirrious.CrossCore.Mvx.Resolve<Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger> ();
				messenger.Unsubscribe<SitesMapViewModel.ZoomMapAllSitesToVisibleMessage> (this._zoomMapAllSitesToVisibleMessageToken);
				this._zoomMapAllSitesToVisibleMessageToken = null;
			}
		}

		public override void OnDestroyView ()
		{
			if (_map != null) {
				// Save map zoom 
				CameraPosition cp = _map.CameraPosition;
				if (cp.Zoom != 0.0f) {
					ViewModel.LastMapZoom = cp.Zoom;
					ViewModel.LastMapCenterLatitude = (float)cp.Target.Latitude;
					ViewModel.LastMapCenterLongitude = (float)cp.Target.Longitude;
				}
			}

			base.OnDestroyView ();
		}
		private void CreateSiteMarkerManager()
		{
			// The manager adds and updates markers on this map as its ItemsSource changes.
			_sitesMarkerManager = new SiteMarkerManager (_map);
		}

		private void CreateBindings ()
		{
			var set = this.CreateBindingSet<SitesMapView, SitesMapViewModel> ();
			set.Bind (this._sitesMarkerManager).For (mgr => mgr.ItemsSource).To (vm => vm.SitesWithLocation);
			set.Apply ();
		}

		private void OnZoomMapAllSitesToVisible(SitesMapViewModel.ZoomMapAllSitesToVisibleMessage msg)
		{
			if (!this._didZoomAllSitesToVisible) {
				this._didZoomAllSitesToVisible = true;

				var boundsBuilder = new LatLngBounds.Builder ();

				foreach (var loc in msg.SiteLocations) {
					// Builds the smallest bounds that contain every site location in the message.
					boundsBuilder.Include (loc.ToLatLng ());
				}
					
				var boundsValue = boundsBuilder.Build ();
				// Keeps 150 pixels of padding between the bounds and each edge of the map.
				var cameraUpdate = CameraUpdateFactory.NewLatLngBounds (boundsValue, padding: 150);

				// NewLatLngBounds without a size throws IllegalStateException if the map has not
				// been laid out yet; the error is swallowed, and because the flag is already set,
				// the zoom is not tried again.
				try {
					_map.AnimateCamera (cameraUpdate, 200, null);
				} catch (Java.Lang.IllegalStateException) {
				}
			}
		}

		public bool OnMarkerClick(Marker marker)
		{
			// The marker's Snippet holds the SiteId; First throws if no site matches. The popover
			// is given all-zero coordinates.
			ViewModel.ShowPopover (ViewModel.SitesWithLocation.First (site => site.SiteId == marker.Snippet), 0, 0, 0, 0);
			return true;
		}

		public void OnMarkerDragStart(Marker marker)
		{
		}

		public void OnMarkerDrag(Marker marker)
		{
		}

		public void OnMarkerDragEnd(Marker marker)
		{
			var pos = marker.Position;
			var lat = pos.Latitude;
			var lon = pos.Longitude;

			// The coordinates are narrowed from double to float for the view model.
			this.ViewModel.SiteLocationDidChange (marker.Snippet, (float) lat, (float) lon);
		}

		public void OnCameraChange(CameraPosition position)
		{
			// There's a chance that this gets called before the mapview is initialized
			// -> mapview err -> crash. Also, when no site coordinates are present,
			// lat, lon == 0,0 -> err on mapview.
			if (_map != null && _map.CameraPosition.Target != null) {
				// Reads the map's current camera rather than the position passed in.
				var latlon = _map.CameraPosition.Target;
				this.ViewModel.MapCenterDidChange ((float)latlon.Latitude, (float)latlon.Longitude);
			}
		}
	}
}
