/*
 * Bootstrap action that has MvvmCross load the color plugin's PluginLoader.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Color;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class ColorPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
