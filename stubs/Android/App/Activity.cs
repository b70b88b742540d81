// Part of the plain stand-in for the Android host (Mono.Android): Android.App.Activity, its lifecycle (driven by ActivityThread), content view, options menu and action bar.
using System.Reflection;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	[Register("android/app/Activity")]
	public class Activity : ContextThemeWrapper
	{
		internal const int StateDestroyed = -1;
		internal const int StateCreated = 1;
		internal const int StateStarted = 2;
		internal const int StateResumed = 3;

		Window _window;
		Android.Support.V7.App.ActionBar _actionBar;
		MenuInflater _menuInflater;
		MenuImpl _optionsMenu;
		bool _menuScheduled;

		public Activity()
		{
		}

		internal int State { get; set; }

		internal ActivityFlags LaunchFlags { get; set; }

		internal void Attach(Application application, Intent intent)
		{
			Application = application;
			Intent = intent;
			LaunchFlags = intent.Flags;
		}

		public Application Application { get; private set; }

		public override Context ApplicationContext
		{
			get { return Application; }
		}

		public Intent Intent { get; set; }

		public bool IsFinishing { get; private set; }

		public bool IsDestroyed
		{
			get { return State == StateDestroyed; }
		}

		internal bool IsResumed
		{
			get { return State == StateResumed; }
		}

		public Window Window
		{
			get
			{
				if (_window == null)
					_window = new Window(this, false);
				return _window;
			}
		}

		public LayoutInflater LayoutInflater
		{
			get { return LayoutInflater.From(this); }
		}

		public virtual MenuInflater MenuInflater
		{
			get
			{
				if (_menuInflater == null)
					_menuInflater = new MenuInflater(this);
				return _menuInflater;
			}
		}

		internal Android.Support.V7.App.ActionBar ActionBarInternal
		{
			get
			{
				if (_actionBar == null) {
					_actionBar = new Android.Support.V7.App.ActionBar();
					var attribute = GetType().GetCustomAttribute<ActivityAttribute>(false);
					_actionBar.Title = attribute != null && attribute.Label != null ? Resources.ResolveString(attribute.Label) : ActivityThread.AppLabel;
				}
				return _actionBar;
			}
		}

		/// <summary>
		/// Never null in this stub, which always makes one, titled from the [Activity] label or
		/// else the app label. In Android it is null when the window has no action bar.
		/// </summary>
		public ActionBar ActionBar
		{
			get { return ActionBarInternal; }
		}

		public string Title
		{
			get { return ActionBarInternal.Title; }
			set { ActionBarInternal.Title = value; }
		}

		#region Content

		public virtual void SetContentView(int layoutResID)
		{
			Window.ContentParent.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Window.ContentParent);
		}

		public virtual void SetContentView(View view)
		{
			Window.SetContentView(view, null);
		}

		public View FindViewById(int id)
		{
			return Window.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)Window.FindViewById(id);
		}

		public bool RequestWindowFeature(WindowFeatures featureId)
		{
			return Window.RequestFeature(featureId);
		}

		#endregion

		#region Threading and navigation

		public override void StartActivity(Intent intent)
		{
			ActivityThread.StartActivityFrom(this, intent);
		}

		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			ActivityThread.Post(() => ActivityThread.FinishActivity(this));
		}

		internal void MarkFinishing()
		{
			IsFinishing = true;
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		#endregion

		#region Options menu

		public virtual bool OnCreateOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnPrepareOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void InvalidateOptionsMenu()
		{
			ScheduleOptionsMenu();
		}

		internal void ScheduleOptionsMenu()
		{
			if (_menuScheduled)
				return;
			_menuScheduled = true;
			ActivityThread.Post(BuildOptionsMenu);
		}

		void BuildOptionsMenu()
		{
			_menuScheduled = false;
			if (State == StateDestroyed)
				return;
			var menu = new MenuImpl(this);
			if (OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu))
				_optionsMenu = menu;
			else
				_optionsMenu = null;
		}

		// The options menu as last built (null when none is shown).
		internal IMenu OptionsMenu
		{
			get { return _optionsMenu; }
		}

		internal virtual bool DispatchOptionsItemSelected(IMenuItem item)
		{
			return OnOptionsItemSelected(item);
		}

		#endregion

		#region Lifecycle

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnPostCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnRestart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPostResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
		{
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
		}

		public virtual void OnLowMemory()
		{
		}

		/// <summary>
		/// None of the Perform methods checks that an override called the base method, unlike
		/// Android, which throws SuperNotCalledException.
		/// </summary>
		internal virtual void PerformCreate(Bundle savedInstanceState)
		{
			State = StateCreated;
			var attribute = GetType().GetCustomAttribute<ActivityAttribute>(false);
			if (attribute != null)
				Window.SetSoftInputMode(attribute.WindowSoftInputMode);
			OnCreate(savedInstanceState);
			Window.IsAttached = true;
		}

		internal void PerformPostCreate(Bundle savedInstanceState)
		{
			OnPostCreate(savedInstanceState);
		}

		internal virtual void PerformStart()
		{
			OnStart();
			State = StateStarted;
		}

		internal void PerformRestart()
		{
			OnRestart();
		}

		internal virtual void PerformResume()
		{
			OnResume();
			State = StateResumed;
		}

		internal virtual void PerformPostResume()
		{
			OnPostResume();
		}

		internal virtual void PerformPause()
		{
			State = StateStarted;
			OnPause();
		}

		internal virtual void PerformStop()
		{
			State = StateCreated;
			OnStop();
		}

		internal virtual void PerformDestroy()
		{
			State = StateDestroyed;
			OnDestroy();
			Window.IsAttached = false;
		}

		internal void PerformNewIntent(Intent intent)
		{
			OnNewIntent(intent);
		}

		internal virtual void PerformConfigurationChanged(Configuration newConfig)
		{
			OnConfigurationChanged(newConfig);
			Window.ScheduleLayout();
		}

		internal virtual void PerformLowMemory()
		{
			OnLowMemory();
		}

		#endregion

		/// <summary>
		/// Gives only the full type name, while Android's string for an activity also carries "@"
		/// and a hash code.
		/// </summary>
		public override string ToString()
		{
			return GetType().FullName;
		}
	}
}
