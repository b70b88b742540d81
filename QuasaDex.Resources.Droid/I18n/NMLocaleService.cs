/*
 * Reports the language and country codes of the device's default Java locale, read fresh on each
 * property access.
 */
using QuasaDex.Resources.Core.I18n;

namespace QuasaDex.Resources.Droid.I18n
{
	public class NMLocaleService : INMLocaleService
	{
		public NMLocaleService ()
		{
		}

		public string LanguageCode {
			get {
				return Java.Util.Locale.Default.Language;
			}
		}

		public string CountryCode {
			get {
				return Java.Util.Locale.Default.Country;
			}
		}
	}
}
