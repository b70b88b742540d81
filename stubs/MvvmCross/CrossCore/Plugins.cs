// Stand-in for MvvmCross 3 (Cirrious.CrossCore.Plugins): plugin loaders, the plugin manager and bootstrap actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Cirrious.CrossCore.Plugins
{
	public interface IMvxPlugin
	{
		void Load ();
	}

	public interface IMvxPluginLoader
	{
		void EnsureLoaded ();
	}

	public interface IMvxPluginManager
	{
		void EnsurePluginLoaded<TLoader> () where TLoader : IMvxPluginLoader;

		void EnsurePlatformAdaptionLoaded<TLoader> () where TLoader : IMvxPluginLoader;
	}

	/// <summary>Loads plugins once; a platform adaption is the type "&lt;loader namespace&gt;.&lt;PlatformSuffix&gt;.Plugin" in a loaded assembly.</summary>
	public class MvxPluginManager : IMvxPluginManager
	{
		readonly HashSet<string> _loaded = new HashSet<string> ();
		readonly string _platformSuffix;

		public MvxPluginManager (string platformSuffix)
		{
			_platformSuffix = platformSuffix;
		}

		public void EnsurePluginLoaded<TLoader> () where TLoader : IMvxPluginLoader
		{
			if (!MarkLoaded (typeof(TLoader).FullName))
				return;
			var instanceField = typeof(TLoader).GetField ("Instance", BindingFlags.Public | BindingFlags.Static);
			var loader = instanceField != null ? (IMvxPluginLoader)instanceField.GetValue (null) : Activator.CreateInstance<TLoader> ();
			loader.EnsureLoaded ();
		}

		public void EnsurePlatformAdaptionLoaded<TLoader> () where TLoader : IMvxPluginLoader
		{
			var pluginTypeName = typeof(TLoader).Namespace + "." + _platformSuffix + ".Plugin";
			if (!MarkLoaded (pluginTypeName))
				return;
			var pluginType = AppDomain.CurrentDomain.GetAssemblies ()
				.Select (a => a.GetType (pluginTypeName))
				.FirstOrDefault (t => t != null);
			if (pluginType == null)
				throw new MvxException ("Platform plugin {0} not found", pluginTypeName);
			((IMvxPlugin)Activator.CreateInstance (pluginType)).Load ();
		}

		bool MarkLoaded (string name)
		{
			lock (_loaded) {
				return _loaded.Add (name);
			}
		}
	}

	public interface IMvxBootstrapAction
	{
		void Run ();
	}

	public class MvxPluginBootstrapAction<TLoader> : IMvxBootstrapAction where TLoader : IMvxPluginLoader
	{
		public virtual void Run ()
		{
			Mvx.Resolve<IMvxPluginManager> ().EnsurePluginLoaded<TLoader> ();
		}
	}
}
