/*
 * Holds a latitude and longitude pair and reports whether both values fall within the usual degree
 * ranges.
 */
namespace MelleRio.Core
{
	/// <summary>
	/// Defines a pair of geo coordinates.
	/// </summary>
	public class GeoCoordinate
	{
		public GeoCoordinate (float latitude, float longitude)
		{
			this.Latitude = latitude;
			this.Longitude = longitude;
		}

		public float Latitude { get; set; }

		public float Longitude { get; set; }

		public bool IsValid 
		{
			get
			{
				// Both bounds are inclusive, so 90 and -180 are valid; a NaN value fails every
				// comparison and is reported as invalid.
				return (Latitude >= -90.0f && Latitude <= 90.0f) && (Longitude >= -180.0f && Longitude <= 180.0f);
			}
		}
	}
}
