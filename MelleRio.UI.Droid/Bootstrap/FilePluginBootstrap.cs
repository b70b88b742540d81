/*
 * Makes MvvmCross load its File plugin through the plugin's PluginLoader during setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.File;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class FilePluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.File.PluginLoader>
	{
	}
}
