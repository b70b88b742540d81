/*
 * Registers the Android color, locale and strings services with the MvvmCross container when the
 * plugin loads.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using QuasaDex.Resources.Core.Color;
using QuasaDex.Resources.Core.I18n;
using QuasaDex.Resources.Droid.Color;
using QuasaDex.Resources.Droid.I18n;

namespace QuasaDex.Resources.Droid
{
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // With lazy singletons, each service is built on first resolve and then shared by all
            // later resolves.
            Mvx.LazyConstructAndRegisterSingleton<INMColorService, NMColorService> ();
            Mvx.LazyConstructAndRegisterSingleton<INMLocaleService, NMLocaleService> ();
            Mvx.LazyConstructAndRegisterSingleton<INMStringsService, NMStringsService> ();
        }
    }
}
