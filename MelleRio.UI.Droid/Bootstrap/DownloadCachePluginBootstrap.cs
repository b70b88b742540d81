/*
 * Bootstrap action that has MvvmCross load the download cache plugin's PluginLoader.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.DownloadCache;

namespace MelleRio.UI.Droid.Bootstrap
{
	public class DownloadCachePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
