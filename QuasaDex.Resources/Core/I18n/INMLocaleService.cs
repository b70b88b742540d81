/*
 * Exposes the current locale as separate language and country code strings.
 */
namespace QuasaDex.Resources.Core.I18n
{
    public interface INMLocaleService
    {
        string LanguageCode { get; }

        string CountryCode { get; }
    }
}
