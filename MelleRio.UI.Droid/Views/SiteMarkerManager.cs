/*
 * Mirrors a collection of sites as markers on a GoogleMap. Whenever ItemsSource is set or raises a
 * collection change, every marker is removed and the whole set is added again, with no per-site
 * diff. _markers remembers what was added so that it can be removed later.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// Keeps one draggable marker on the map for each site of its ItemsSource (title: the site's name, snippet: its id).
	/// </summary>
	public class SiteMarkerManager
	{
		private readonly GoogleMap _map;
		/// <summary>
		/// Holds the markers this manager added, and no others, so only these are removed on a
		/// rebuild.
		/// </summary>
		private readonly List<Marker> _markers = new List<Marker>();
		private IEnumerable<Site> _itemsSource;

		public SiteMarkerManager(GoogleMap map)
		{
			_map = map;
		}

		public IEnumerable<Site> ItemsSource
		{
			get { return _itemsSource; }
			set
			{
				// Detaches from the old collection so that its later changes no longer rebuild the
				// markers.
				var oldCollection = _itemsSource as INotifyCollectionChanged;
				if (oldCollection != null)
				{
					oldCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
				}
				_itemsSource = value;
				var newCollection = _itemsSource as INotifyCollectionChanged;
				if (newCollection != null)
				{
					newCollection.CollectionChanged += OnItemsSourceCollectionChanged;
				}
				UpdateMarkers();
			}
		}

		private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateMarkers();
		}

		private void UpdateMarkers()
		{
			// Removing all old markers first keeps a site from appearing twice and drops the
			// markers of sites that are gone.
			foreach (var marker in _markers)
			{
				marker.Remove();
			}
			_markers.Clear();

			// With a null source the map is left with no site markers.
			if (_itemsSource == null)
			{
				return;
			}

			foreach (var site in _itemsSource)
			{
				var options = new MarkerOptions()
					.SetPosition(new LatLng(site.Latitude, site.Longitude))
					.SetTitle(site.Name)
					.SetSnippet(site.SiteId)
					.Draggable(true);
				_markers.Add(_map.AddMarker(options));
			}
		}
	}
}
