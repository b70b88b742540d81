/*
 * Bootstrap action that has MvvmCross load the PluginLoader from QuasaDex.Resources.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using QuasaDex.Resources;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class QuasaDexResourcesPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
