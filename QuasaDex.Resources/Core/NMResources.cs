/*
 * Static shortcuts that fetch the color or strings service from the Mvx container and forward the
 * key to it.
 */
using Cirrious.CrossCore;
using QuasaDex.Resources.Core.Color;
using QuasaDex.Resources.Core.I18n;
using Cirrious.CrossCore.UI;

namespace QuasaDex.Resources.Core
{
    public static class NMResources
    {
        public static MvxColor GetColor(string key)
        {
            // The service is resolved on every call, so whatever is registered at lookup time is
            // used.
            return Mvx.Resolve<INMColorService>().GetColor(key);
        }

        public static string GetString(string key)
        {
            return Mvx.Resolve<INMStringsService>().GetString(key);
        }
    }
}
