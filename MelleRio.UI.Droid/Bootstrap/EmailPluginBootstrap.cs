/*
 * Makes MvvmCross load its Email plugin through the plugin's PluginLoader during app setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Email;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class EmailPluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.Email.PluginLoader>
	{
	}
}
