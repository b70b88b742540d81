/*
 * Reports the preferred language as the language code of the Java default locale, read on each
 * access.
 */
using QuasaDex.Core.Localization;

namespace QuasaDex.UI.Droid
{
    public class PreferredLanguageService : IPreferredLanguageService
    {
        public PreferredLanguageService()
        {
        }

        public string PreferredLanguage
        {
            get { return Java.Util.Locale.Default.Language; }
        }
    }
}
