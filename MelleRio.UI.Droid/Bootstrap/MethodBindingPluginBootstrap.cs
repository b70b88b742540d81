/*
 * Makes MvvmCross load its MethodBinding plugin through the plugin's PluginLoader during app
 * setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.MethodBinding;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class MethodBindingPluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.MethodBinding.PluginLoader>
	{
	}
}
