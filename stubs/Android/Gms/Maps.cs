// Part of the plain stand-in for Google Play services maps (Android.Gms.Maps, .Model): a map holding markers and a camera position, with host actions (tap, drag, move the camera).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
	[Register("com/google/android/gms/maps/MapView")]
	public class MapView : Android.Widget.FrameLayout
	{
		GoogleMap _map;

		public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public GoogleMap Map
		{
			get { return _map; }
		}

		// Host: the lifecycle calls it got (created, resumed, paused, destroyed).
		public string LifecycleState { get; private set; } = "new";

		public void OnCreate(Bundle savedInstanceState)
		{
			if (_map == null)
				_map = new GoogleMap();
			LifecycleState = "created";
		}

		public void OnResume() { LifecycleState = "resumed"; }
		public void OnPause() { LifecycleState = "paused"; }
		public void OnDestroy() { LifecycleState = "destroyed"; }
		public void OnLowMemory() { }
		public void OnSaveInstanceState(Bundle outState) { }
	}

	public static class MapsInitializer
	{
		public static void Initialize(Context context)
		{
		}
	}

	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
		{
			Apply = apply;
		}

		internal Func<CameraPosition, CameraPosition> Apply { get; private set; }
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
		{
			return new CameraUpdate(p => new CameraPosition(latLng, zoom, p.Tilt, p.Bearing));
		}

		// Centre of the bounds; zoom from the span (the whole world, 360 degrees, is zoom 0; each level halves it).
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
		{
			// The padding argument is ignored here. Android's NewLatLngBounds insets the map view
			// by that many pixels and fits the bounds to the view's size, not to a span of
			// degrees.
			var span = Math.Max(bounds.Northeast.Longitude - bounds.Southwest.Longitude, (bounds.Northeast.Latitude - bounds.Southwest.Latitude) * 2);
			var zoom = span <= 1e-6 ? GoogleMap.MaxZoom : (float)Math.Max(GoogleMap.MinZoom, Math.Min(GoogleMap.MaxZoom, Math.Log(360.0 / span, 2)));
			return new CameraUpdate(p => new CameraPosition(bounds.Center, zoom, p.Tilt, p.Bearing));
		}
	}

	public sealed class GoogleMap : Java.Lang.Object
	{
		internal const float MinZoom = 2f;
		internal const float MaxZoom = 21f;

		public interface IOnMarkerClickListener
		{
			bool OnMarkerClick(Marker marker);
		}

		public interface IOnMarkerDragListener
		{
			void OnMarkerDrag(Marker marker);
			void OnMarkerDragEnd(Marker marker);
			void OnMarkerDragStart(Marker marker);
		}

		public interface IOnCameraChangeListener
		{
			void OnCameraChange(CameraPosition position);
		}

		public interface ICancelableCallback
		{
			void OnCancel();
			void OnFinish();
		}

		readonly List<Marker> _markers = new List<Marker>();
		IOnMarkerClickListener _markerClickListener;
		IOnMarkerDragListener _markerDragListener;
		IOnCameraChangeListener _cameraChangeListener;
		int _nextMarkerId;

		internal GoogleMap()
		{
			CameraPosition = new CameraPosition(new LatLng(0, 0), MinZoom, 0, 0);
		}

		public CameraPosition CameraPosition { get; private set; }

		public void SetOnMarkerClickListener(IOnMarkerClickListener listener) { _markerClickListener = listener; }
		public void SetOnMarkerDragListener(IOnMarkerDragListener listener) { _markerDragListener = listener; }
		public void SetOnCameraChangeListener(IOnCameraChangeListener listener) { _cameraChangeListener = listener; }

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker(this, "m" + _nextMarkerId++, options);
			_markers.Add(marker);
			return marker;
		}

		internal void RemoveMarker(Marker marker)
		{
			_markers.Remove(marker);
		}

		public void Clear()
		{
			_markers.Clear();
		}

		public void AnimateCamera(CameraUpdate update)
		{
			AnimateCamera(update, null);
		}

		public void AnimateCamera(CameraUpdate update, ICancelableCallback callback)
		{
			// The camera jumps straight to the new position instead of animating. The listener and
			// OnFinish run later through ActivityThread.Post, and OnCancel is never called.
			CameraPosition = update.Apply(CameraPosition);
			PostCameraChange(callback);
		}

		/// <summary>
		/// This stub ignores durationMs; Android animates over that many milliseconds.
		/// </summary>
		public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
		{
			AnimateCamera(update, callback);
		}

		void PostCameraChange(ICancelableCallback callback)
		{
			var position = CameraPosition;
			ActivityThread.Post(() => {
				if (_cameraChangeListener != null)
					_cameraChangeListener.OnCameraChange(position);
				if (callback != null)
					callback.OnFinish();
			});
		}

		#region Host

		// The markers on the map (visible or not), in the order they were added.
		public IReadOnlyList<Marker> Markers
		{
			get { return _markers.ToList(); }
		}

		// A tap on a marker: the click listener runs (its result says whether it took the tap).
		public bool ClickMarker(Marker marker)
		{
			return ActivityThread.Invoke(() => _markerClickListener != null && _markerClickListener.OnMarkerClick(marker));
		}

		// A long press and drag of a draggable marker to a new position: drag start, drag, drag end.
		public bool DragMarker(Marker marker, LatLng to)
		{
			return ActivityThread.Invoke(() => {
				if (!marker.Draggable || !_markers.Contains(marker))
					return false;
				if (_markerDragListener != null)
					_markerDragListener.OnMarkerDragStart(marker);
				marker.Position = to;
				if (_markerDragListener != null) {
					_markerDragListener.OnMarkerDrag(marker);
					_markerDragListener.OnMarkerDragEnd(marker);
				}
				return true;
			});
		}

		// The user pans/zooms the map to this camera position: the camera-change listener runs.
		public void MoveCameraTo(double latitude, double longitude, float zoom)
		{
			ActivityThread.Invoke(() => {
				CameraPosition = new CameraPosition(new LatLng(latitude, longitude), zoom, CameraPosition.Tilt, CameraPosition.Bearing);
				if (_cameraChangeListener != null)
					_cameraChangeListener.OnCameraChange(CameraPosition);
			});
		}

		#endregion
	}
}

namespace Android.Gms.Maps.Model
{
	public sealed class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = Math.Max(-90, Math.Min(90, latitude));
			Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
		}

		public double Latitude { get; private set; }

		public double Longitude { get; private set; }

		public override bool Equals(object o)
		{
			var other = o as LatLng;
			return other != null && other.Latitude == Latitude && other.Longitude == Longitude;
		}

		public override int GetHashCode()
		{
			return Latitude.GetHashCode() ^ Longitude.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "lat/lng: ({0},{1})", Latitude, Longitude);
		}
	}

	public sealed class LatLngBounds : Java.Lang.Object
	{
		/// <summary>
		/// There is no check here that the southwest latitude is at most the northeast one;
		/// Android's LatLngBounds throws IllegalArgumentException in that case.
		/// </summary>
		public LatLngBounds(LatLng southwest, LatLng northeast)
		{
			Southwest = southwest;
			Northeast = northeast;
		}

		public LatLng Southwest { get; private set; }

		public LatLng Northeast { get; private set; }

		public LatLng Center
		{
			get { return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2); }
		}

		/// <summary>
		/// This is a plain range test. Unlike Android, bounds whose west longitude exceeds the east
		/// one (crossing the 180th meridian) contain nothing here rather than the wrapped span.
		/// </summary>
		public bool Contains(LatLng point)
		{
			return point.Latitude >= Southwest.Latitude && point.Latitude <= Northeast.Latitude && point.Longitude >= Southwest.Longitude && point.Longitude <= Northeast.Longitude;
		}

		public sealed class Builder : Java.Lang.Object
		{
			double _south = double.PositiveInfinity, _north = double.NegativeInfinity, _west = double.PositiveInfinity, _east = double.NegativeInfinity;

			/// <summary>
			/// Longitudes only widen by min and max here; Android's builder extends west or east,
			/// whichever gives the narrower span, which may cross the 180th meridian.
			/// </summary>
			public Builder Include(LatLng point)
			{
				_south = Math.Min(_south, point.Latitude);
				_north = Math.Max(_north, point.Latitude);
				_west = Math.Min(_west, point.Longitude);
				_east = Math.Max(_east, point.Longitude);
				return this;
			}

			public LatLngBounds Build()
			{
				if (double.IsInfinity(_south))
					throw new Java.Lang.IllegalStateException("no included points");
				return new LatLngBounds(new LatLng(_south, _west), new LatLng(_north, _east));
			}
		}
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
		{
			Target = target;
			Zoom = zoom;
			Tilt = tilt;
			Bearing = bearing;
		}

		public LatLng Target { get; private set; }
		public float Zoom { get; private set; }
		public float Tilt { get; private set; }
		public float Bearing { get; private set; }

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "CameraPosition{{target={0}, zoom={1}}}", Target, Zoom);
		}
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		public LatLng Position { get; private set; }
		public string Title { get; private set; }
		public string Snippet { get; private set; }
		public bool IsDraggable { get; private set; }
		public bool IsVisible { get; private set; } = true;

		public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
		public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
		public MarkerOptions Draggable(bool draggable) { IsDraggable = draggable; return this; }
		public MarkerOptions Visible(bool visible) { IsVisible = visible; return this; }
	}

	public sealed class Marker : Java.Lang.Object
	{
		readonly Android.Gms.Maps.GoogleMap _map;

		internal Marker(Android.Gms.Maps.GoogleMap map, string id, MarkerOptions options)
		{
			_map = map;
			Id = id;
			Position = options.Position ?? new LatLng(0, 0);
			Title = options.Title;
			Snippet = options.Snippet;
			Draggable = options.IsDraggable;
			Visible = options.IsVisible;
		}

		public string Id { get; private set; }
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public bool Draggable { get; set; }
		public bool Visible { get; set; }

		public void Remove()
		{
			_map.RemoveMarker(this);
		}

		public override string ToString()
		{
			return "Marker " + Id + " " + Title + " " + Position;
		}
	}
}

namespace Android.Gms.Common
{
	public class GooglePlayServicesNotAvailableException : Java.Lang.Exception
	{
		public GooglePlayServicesNotAvailableException(int errorCode) : base("Google Play services not available: " + errorCode)
		{
			ErrorCode = errorCode;
		}

		public int ErrorCode { get; private set; }
	}
}
