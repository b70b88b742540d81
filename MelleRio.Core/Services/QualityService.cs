/*
 * Chooses an image quality level and maps it to two JPEG parameters, both as strings: a size
 * letter and a quality number. GetPreferedQuality both returns the choice and stores it in
 * Quality, which the JPEG properties then read. CurrentZoom has to be set before that call for
 * zoom to count.
 */
namespace MelleRio.Core
{
    public class QualityService : IQualityService
    {
        private QuasaDex.Core.UserPreferences.IUserPreferencesService _userPreferencesService;
        private const string _qualityPreferencesKey = "qualityPreferencesKey";

        public QualityService()
        {
            _userPreferencesService = Cirrious.CrossCore.Mvx.Resolve<QuasaDex.Core.UserPreferences.IUserPreferencesService>();
        }

        public float CurrentZoom { get; set; }


        /// <summary>
        /// Low maps to S, Middle to M, and High and Excellent both to L. Any other value gives an
        /// empty string.
        /// </summary>
        public string JpegSize
        {
            get
            {
                switch (Quality)
                {
                    case Quality.Low:
                        return "S";
                    case Quality.Middle:
                        return "M";
                    case Quality.High:
                        return "L";
                    case Quality.Excellent:
                        return "L";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Low maps to 80, Middle and High to 60, and Excellent to 30. Any other value gives an
        /// empty string.
        /// </summary>
        public string JpegQuality
        {
            get
            {
                switch (Quality)
                {
                    case Quality.Low:
                        return "80";
                    case Quality.Middle:
                        return "60";
                    case Quality.High:
                        return "60";
                    case Quality.Excellent:
                        return "30";
                    default:
                        return string.Empty;
                }
            }
        }

        public Quality Quality { get; set; }

        /// <summary>
        /// A local network or a zoom above 1 selects Excellent, and anything else selects Middle.
        /// Example: remote with CurrentZoom 1.0 gives Middle, while 1.5 gives Excellent. Low and
        /// High are never chosen here.
        /// </summary>
        public Quality GetPreferedQuality(bool isInLocalNetwork)
        {
            if (isInLocalNetwork)
            {
                Quality = Quality.Excellent;
                return Quality.Excellent;
            }

            if (CurrentZoom > 1)
            {
                Quality = Quality.Excellent;
                return Quality.Excellent;
            }
            Quality = Quality.Middle;
            return Quality.Middle;
        }
    }
}
