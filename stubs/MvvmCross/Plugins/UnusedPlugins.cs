// Stand-in for the MvvmCross 3 plugins that the app's bootstrap classes load but whose services no project code calls
// (Email, FieldBinding, MethodBinding, ResourceLoader, WebBrowser, Color, DownloadCache): loading them registers nothing.
using Cirrious.CrossCore.Plugins;

namespace Cirrious.CrossCore.Plugins
{
	/// <summary>The loader of a plugin that registers nothing.</summary>
	public abstract class MvxEmptyPluginLoader : IMvxPluginLoader
	{
		/// <summary>
		/// Registers nothing; the real plugin loaders register their services.
		/// </summary>
		public void EnsureLoaded ()
		{
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.Email
{
	public class PluginLoader : MvxEmptyPluginLoader
	{
	}
}

namespace Cirrious.MvvmCross.Plugins.FieldBinding
{
	public class PluginLoader : MvxEmptyPluginLoader
	{
	}
}

namespace Cirrious.MvvmCross.Plugins.MethodBinding
{
	public class PluginLoader : MvxEmptyPluginLoader
	{
	}
}

namespace Cirrious.MvvmCross.Plugins.ResourceLoader
{
	public class PluginLoader : MvxEmptyPluginLoader
	{
	}
}

namespace Cirrious.MvvmCross.Plugins.WebBrowser
{
	public class PluginLoader : MvxEmptyPluginLoader
	{
	}
}

namespace Cirrious.MvvmCross.Plugins.Color
{
	public class PluginLoader : MvxEmptyPluginLoader
	{
	}
}

namespace Cirrious.MvvmCross.Plugins.DownloadCache
{
	public class PluginLoader : MvxEmptyPluginLoader
	{
	}
}
