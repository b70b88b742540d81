// Stand-in for MvvmCross 3 (Cirrious.MvvmCross.Platform.MvxSetup): the start-up sequence shared by the platforms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Binders;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Platform
{
	public abstract class MvxSetup
	{
		public virtual void Initialize ()
		{
			InitializePrimary ();
			InitializeSecondary ();
		}

		public virtual void InitializePrimary ()
		{
			Mvx.Reset ();
			InitializePlatformPrimary ();
			InitializeFirstChance ();
		}

		protected virtual void InitializePlatformPrimary ()
		{
		}

		public virtual void InitializeSecondary ()
		{
			Mvx.RegisterSingleton<IMvxPluginManager> (CreatePluginManager ());
			PerformBootstrapActions ();
			InitializePlatformServices ();
			var app = CreateApp ();
			Mvx.RegisterSingleton<IMvxApplication> (app);
			app.Initialize ();
			Mvx.RegisterSingleton<IMvxViewModelLoader> (new MvxViewModelLoader ());
			Mvx.RegisterSingleton<IMvxViewsContainer> (new MvxViewsContainer (GetViewAssemblies (), GetViewModelAssemblies ()));
			Mvx.RegisterSingleton<IMvxViewDispatcher> (CreateViewDispatcher ());
			InitializeBindings ();
			InitializeLastChance ();
		}

		protected abstract IMvxApplication CreateApp ();

		protected abstract IMvxViewDispatcher CreateViewDispatcher ();

		protected virtual IMvxPluginManager CreatePluginManager ()
		{
			return new MvxPluginManager (null);
		}

		protected virtual void InitializeFirstChance ()
		{
		}

		protected virtual void InitializePlatformServices ()
		{
		}

		protected virtual void InitializeLastChance ()
		{
		}

		protected virtual IEnumerable<Assembly> GetViewAssemblies ()
		{
			return new [] { GetType ().Assembly };
		}

		protected virtual IEnumerable<Assembly> GetViewModelAssemblies ()
		{
			return new [] { CreateAppType ().Assembly };
		}

		Type CreateAppType ()
		{
			return Mvx.Resolve<IMvxApplication> ().GetType ();
		}

		protected virtual IEnumerable<Assembly> GetBootstrapOwningAssemblies ()
		{
			return GetViewAssemblies ();
		}

		/// <summary>
		/// Each bootstrap action runs here with no guard, in order of full type name, so one that
		/// throws stops the whole start-up in this stub. MvvmCross's bootstrap runner instead
		/// catches and logs a failing action, then goes on to the next.
		/// </summary>
		void PerformBootstrapActions ()
		{
			var actions = GetBootstrapOwningAssemblies ().SelectMany (a => a.GetTypes ())
				.Where (t => typeof(IMvxBootstrapAction).IsAssignableFrom (t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
				.OrderBy (t => t.FullName)
				.Select (t => (IMvxBootstrapAction)Activator.CreateInstance (t));
			foreach (var action in actions)
				action.Run ();
		}

		void InitializeBindings ()
		{
			var targetFactories = new MvxTargetBindingFactoryRegistry ();
			FillTargetFactories (targetFactories);
			Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry> (targetFactories);
			var converters = new MvxValueConverterRegistry ();
			foreach (var assembly in ValueConverterAssemblies)
				converters.Fill (assembly);
			Mvx.RegisterSingleton<IMvxValueConverterLookup> (converters);
		}

		protected virtual void FillTargetFactories (IMvxTargetBindingFactoryRegistry registry)
		{
		}

		protected virtual IEnumerable<Assembly> ValueConverterAssemblies {
			get { return GetViewAssemblies (); }
		}
	}
}
