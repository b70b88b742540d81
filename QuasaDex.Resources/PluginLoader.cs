/*
 * Exposes a shared instance whose EnsureLoaded asks the Mvx plugin manager to load this plugin's
 * platform adaption.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;

namespace QuasaDex.Resources
{
    public class PluginLoader
        : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public PluginLoader()
        {
        }

        public void EnsureLoaded()
        {
            var manager = Mvx.Resolve<IMvxPluginManager>();
            // The type argument tells the manager which plugin's platform adaption to load.
            manager.EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }
}
