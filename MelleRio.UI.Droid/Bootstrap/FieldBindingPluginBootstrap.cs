/*
 * Makes MvvmCross load its FieldBinding plugin through the plugin's PluginLoader during app setup.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.FieldBinding;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class FieldBindingPluginBootstrap
		: MvxPluginBootstrapAction<Cirrious.MvvmCross.Plugins.FieldBinding.PluginLoader>
	{
	}
}
