// Stand-in for MvvmCross 3's Android setup (Cirrious.MvvmCross.Droid.Platform, Cirrious.CrossCore.Droid): globals, main thread, lifetime monitor, view dispatching, Android target bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid;
using Cirrious.MvvmCross.Binding.Droid.ResourceHelpers;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.CrossCore.Droid
{
	public interface IMvxAndroidGlobals
	{
		Assembly ExecutableAssembly { get; }

		Context ApplicationContext { get; }
	}
}

namespace Cirrious.MvvmCross.Droid.Platform
{
	public abstract class MvxAndroidSetup : MvxSetup, IMvxAndroidGlobals
	{
		readonly Context _applicationContext;

		protected MvxAndroidSetup (Context applicationContext)
		{
			_applicationContext = applicationContext;
		}

		public Context ApplicationContext {
			get { return _applicationContext; }
		}

		public virtual Assembly ExecutableAssembly {
			get { return GetType ().Assembly; }
		}

		protected override void InitializePlatformPrimary ()
		{
			Mvx.RegisterSingleton<IMvxAndroidGlobals> (this);
			Mvx.RegisterSingleton<IMvxMainThreadDispatcher> (new MvxAndroidMainThreadDispatcher ());
			var lifetimeMonitor = CreateLifetimeMonitor ();
			Mvx.RegisterSingleton<IMvxAndroidActivityLifetimeListener> (lifetimeMonitor);
			Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity> (lifetimeMonitor);
			Mvx.RegisterSingleton<IMvxMultipleViewModelCache> (new MvxMultipleViewModelCache ());
			new MvxAndroidBindingResource (ExecutableAssembly);
		}

		protected override IMvxPluginManager CreatePluginManager ()
		{
			return new MvxPluginManager ("Droid");
		}

		protected virtual MvxAndroidLifetimeMonitor CreateLifetimeMonitor ()
		{
			return new MvxAndroidLifetimeMonitor ();
		}

		protected virtual IMvxAndroidViewPresenter CreateViewPresenter ()
		{
			return new MvxAndroidViewPresenter ();
		}

		protected override IMvxViewDispatcher CreateViewDispatcher ()
		{
			var presenter = CreateViewPresenter ();
			Mvx.RegisterSingleton<IMvxAndroidViewPresenter> (presenter);
			return new MvxAndroidViewDispatcher (presenter);
		}

		protected override IEnumerable<Assembly> GetViewAssemblies ()
		{
			return new [] { ExecutableAssembly };
		}

		protected override void FillTargetFactories (IMvxTargetBindingFactoryRegistry registry)
		{
			MvxAndroidTargetBindings.Fill (registry);
		}
	}

	/// <summary>Creates the app's Setup (the type named Setup in the launching activity's assembly) once, and initializes it.</summary>
	public static class MvxAndroidSetupSingleton
	{
		static MvxAndroidSetup _setup;

		/// <summary>Once per application (a new application, as after a process restart, gets a new setup).</summary>
		public static void EnsureInitialized (Context applicationContext, Assembly executableAssembly)
		{
			if (_setup != null && _setup.ApplicationContext == applicationContext)
				return;
			var setupType = executableAssembly.GetTypes ().FirstOrDefault (t => t.Name == "Setup" && typeof(MvxAndroidSetup).IsAssignableFrom (t));
			if (setupType == null)
				throw new MvxException ("No Setup class in {0}", executableAssembly.GetName ().Name);
			_setup = (MvxAndroidSetup)Activator.CreateInstance (setupType, applicationContext);
			_setup.Initialize ();
		}
	}
}

namespace Cirrious.MvvmCross.Droid.Views
{
	/// <summary>Runs an action at once on the main (looper) thread, else posts it there.</summary>
	public class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
	{
		public bool RequestMainThreadAction (Action action)
		{
			// An exception thrown by the action reaches the caller or the looper unhandled here,
			// whereas MvvmCross's dispatcher catches such exceptions and writes them to its trace.
			if (Looper.MyLooper () == Looper.MainLooper)
				action ();
			else
				new Handler (Looper.MainLooper).Post (action);
			return true;
		}
	}

	public class MvxAndroidViewDispatcher : MvxAndroidMainThreadDispatcher, IMvxViewDispatcher
	{
		readonly IMvxAndroidViewPresenter _presenter;

		public MvxAndroidViewDispatcher (IMvxAndroidViewPresenter presenter)
		{
			_presenter = presenter;
		}

		public bool ShowViewModel (MvxViewModelRequest request)
		{
			return RequestMainThreadAction (() => _presenter.Show (request));
		}

		public bool ChangePresentation (MvxPresentationHint hint)
		{
			return RequestMainThreadAction (() => _presenter.ChangePresentation (hint));
		}
	}

	public interface IMvxMultipleViewModelCache
	{
		void Cache (IMvxViewModel toCache);

		IMvxViewModel GetAndClear (Type viewModelType);
	}

	/// <summary>View models loaded before their fragment exists, one per type, until the fragment picks it up.</summary>
	public class MvxMultipleViewModelCache : IMvxMultipleViewModelCache
	{
		readonly Dictionary<Type, IMvxViewModel> _cache = new Dictionary<Type, IMvxViewModel> ();

		public void Cache (IMvxViewModel toCache)
		{
			_cache [toCache.GetType ()] = toCache;
		}

		public IMvxViewModel GetAndClear (Type viewModelType)
		{
			IMvxViewModel viewModel;
			if (viewModelType != null && _cache.TryGetValue (viewModelType, out viewModel)) {
				_cache.Remove (viewModelType);
				return viewModel;
			}
			return null;
		}
	}
}
