/*
 * Makes MvvmCross load its Messenger plugin through the plugin's PluginLoader during app setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class MessengerPluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.Messenger.PluginLoader>
	{
	}
}
