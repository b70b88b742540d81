/*
 * Declares a lookup that returns a localized string for a key.
 */
namespace QuasaDex.Resources.Core.I18n
{
    public interface INMStringsService
    {
        string GetString(string key);
    }
}
