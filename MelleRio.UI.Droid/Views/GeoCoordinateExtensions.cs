/*
 * Converts a GeoCoordinate into a Google Maps LatLng.
 */
using Android.Gms.Maps.Model;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	public static class GeoCoordinateExtensions
	{
		public static LatLng ToLatLng(this GeoCoordinate coordinate)
		{
			return new LatLng(coordinate.Latitude, coordinate.Longitude);
		}
	}
}
