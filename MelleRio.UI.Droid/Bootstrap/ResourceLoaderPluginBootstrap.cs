/*
 * Makes MvvmCross load its ResourceLoader plugin through the plugin's PluginLoader during app
 * setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.ResourceLoader;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class ResourceLoaderPluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.ResourceLoader.PluginLoader>
	{
	}
}
