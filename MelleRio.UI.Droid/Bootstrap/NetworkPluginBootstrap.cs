/*
 * Makes MvvmCross load its Network plugin through the plugin's PluginLoader during app setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Network;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class NetworkPluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.Network.PluginLoader>
	{
	}
}
