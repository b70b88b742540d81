// Part of the plain stand-in for the Android host (Mono.Android): Android.App.Application, the app's context, and Android.Views.ContextThemeWrapper.
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.App
{
	[Register("android/app/Application")]
	public class Application : ContextWrapper
	{
		public Application() : base(null)
		{
		}

		public static Android.Content.Context Context
		{
			get { return ActivityThread.ApplicationContext; }
		}

		public static SynchronizationContext SynchronizationContext
		{
			get { return ActivityThread.MainSynchronizationContext; }
		}

		public override Android.Content.Context ApplicationContext
		{
			get { return this; }
		}

		public virtual void OnCreate()
		{
		}

		public virtual void OnTerminate()
		{
		}

		public virtual void OnLowMemory()
		{
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
		}
	}
}

namespace Android.Views
{
	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper() : base(null)
		{
		}

		/// <summary>
		/// The theme id is ignored in this stub, whereas Android's ContextThemeWrapper keeps it and
		/// applies it as its theme.
		/// </summary>
		public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
		{
		}
	}
}
