/*
 * Bootstrap action that has MvvmCross load the messenger plugin through its plugin loader during
 * setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace QuasaDex.UI.Droid.Bootstrap
{
    public class MessengerPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
        public MessengerPluginBootstrap ()
        {
        }
    }
}
