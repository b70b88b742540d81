/*
 * Makes MvvmCross load its Json plugin through the plugin's PluginLoader during setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Json;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class JsonPluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.Json.PluginLoader>
	{
	}
}
