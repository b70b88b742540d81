namespace MelleRio.Core
{
	/// <summary>
	/// Ordered Low to Excellent with underlying values 0 to 3, so comparisons follow quality.
	/// </summary>
	public enum Quality
	{
		Low,
		Middle,
		High,
		Excellent,
	}

	public interface IQualityService
	{
		Quality Quality { get; set; }

		string JpegSize { get; }

		string JpegQuality { get; }

		// Get prefered quality depending on how the data connection (or better the mode) should be used
		Quality GetPreferedQuality(bool isInLocalNetwork);

		// The camera zoom value
		float CurrentZoom { get; set; }
	}
}
