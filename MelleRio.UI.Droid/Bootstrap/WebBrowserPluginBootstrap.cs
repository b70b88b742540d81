/*
 * Makes MvvmCross load its WebBrowser plugin through the plugin's PluginLoader during application
 * setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.WebBrowser;
using Cirrious.MvvmCross.Plugins.ResourceLoader;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class WebBrowserPluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.WebBrowser.PluginLoader>
	{
	}
}
