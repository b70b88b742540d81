// Part of the plain stand-in for the Android host (Mono.Android): Android.App.ActivityThread, which starts the app and drives its activities, services and windows on the main looper; also the host's API (input, state, waiting).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	using Orientation = Android.Content.Res.Orientation;

	public sealed class StartOptions
	{
		// The assembly holding the app's activities, services and its Resource class.
		public Assembly AppAssembly { get; set; }

		// The app's Resource class; when null, the class named "Resource" in AppAssembly (the one with UpdateIdValues()).
		public Type ResourceType { get; set; }

		// Folder holding Resources/ (layout*, menu*, values*, drawable*), Assets/ and AndroidManifest.xml.
		public string AppFolder { get; set; }

		// Root of the device's storage: the app's private data goes to <DataFolder>/data/<package>, the sdcard to <DataFolder>/sdcard.
		public string DataFolder { get; set; }

		public bool IsTablet { get; set; }

		public Orientation Orientation { get; set; } = Orientation.Portrait;

		// The activity to launch; when null, the one with [Activity(MainLauncher = true)].
		public Type MainActivity { get; set; }

		// true (like Android): an exception escaping the main thread or a service worker ends the process
		// (AppDomain.UnhandledException handlers run). false: it is kept and rethrown by the next Invoke/WaitForIdle.
		public bool CrashOnUncaughtException { get; set; } = true;
	}

	public static class ActivityThread
	{
		static readonly object _lock = new object();
		static readonly List<Activity> _activities = new List<Activity>();
		static readonly List<Dialog> _dialogs = new List<Dialog>();
		static readonly List<Notification> _notifications = new List<Notification>();
		static readonly Dictionary<Type, Service> _services = new Dictionary<Type, Service>();
		static Assembly _appAssembly;
		static Configuration _configuration;
		static bool _isTablet;
		static bool _crashProcess = true;
		static Exception _uncaught;
		static int _serviceWork;

		#region App state (used by the stand-in)

		public static Type ResourceType { get; private set; }
		public static string PackageName { get; private set; } = "app";
		public static string VersionName { get; private set; } = "1.0";
		public static int VersionCode { get; private set; } = 1;
		public static string AppLabel { get; private set; } = "";
		public static string AppFolder { get; private set; }
		public static string AppDataPath { get; private set; }
		public static string SdCardPath { get; private set; }
		public static Application Application { get; private set; }

		public static Context ApplicationContext
		{
			get { return Application; }
		}

		internal static Resources AppResources { get; private set; }
		internal static AssetManager AppAssets { get; private set; }
		internal static PackageManager AppPackageManager { get; private set; } = new PackageManager();
		internal static DisplayMetrics Metrics { get; private set; } = MakeMetrics(false, Orientation.Portrait);

		internal static SynchronizationContext MainSynchronizationContext
		{
			get { return Invoke(() => SynchronizationContext.Current); }
		}

		#endregion

		#region Start and stop

		public static void Start(StartOptions options)
		{
			if (options == null || options.AppAssembly == null)
				throw new ArgumentException("StartOptions.AppAssembly is required");
			if (Application != null)
				throw new InvalidOperationException("The app is already started; call Stop() first");
			_appAssembly = options.AppAssembly;
			_crashProcess = options.CrashOnUncaughtException;
			_uncaught = null;
			_isTablet = options.IsTablet;
			ResourceType = options.ResourceType ?? FindResourceType(options.AppAssembly);
			AppFolder = options.AppFolder == null ? null : Path.GetFullPath(options.AppFolder);
			ReadManifest();
			var dataFolder = Path.GetFullPath(options.DataFolder ?? Path.Combine(Path.GetTempPath(), "android-standin"));
			AppDataPath = Path.Combine(dataFolder, "data", PackageName);
			SdCardPath = Path.Combine(dataFolder, "sdcard");
			Directory.CreateDirectory(AppDataPath);
			Directory.CreateDirectory(SdCardPath);
			Build.Manufacturer = _isTablet ? "samsung" : "LGE";
			Build.Model = _isTablet ? "Nexus 10" : "Nexus 5";
			Metrics = MakeMetrics(_isTablet, options.Orientation);
			_configuration = MakeConfiguration(Metrics, options.Orientation);
			AppResources = new Resources(new ResourceTable(ResourceType, AppFolder), _configuration, Metrics);
			AppAssets = new AssetManager(AppFolder == null ? null : Path.Combine(AppFolder, "Assets"));
			if (AppLabel.StartsWith("@", StringComparison.Ordinal))
				AppLabel = AppResources.ResolveString(AppLabel);
			var main = options.MainActivity ?? options.AppAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>(false) != null && t.GetCustomAttribute<ActivityAttribute>(false).MainLauncher);
			if (main == null)
				throw new InvalidOperationException("No activity with [Activity(MainLauncher = true)] in " + options.AppAssembly.GetName().Name);
			Invoke(() => {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
				var appType = options.AppAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>(false) != null);
				Application = appType == null ? new Application() : (Application)CreateInstance(appType);
				Application.OnCreate();
				var intent = new Intent(Application, main);
				intent.SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
				StartActivityFrom(Application, intent);
			});
		}

		// Ends the app: activities are paused, stopped and destroyed, services destroyed, windows closed.
		public static void Stop()
		{
			if (Application == null)
				return;
			Invoke(() => {
				foreach (var activity in Enumerable.Reverse(_activities.ToList())) {
					_activities.Remove(activity);
					activity.MarkFinishing();
					Teardown(activity);
				}
				foreach (var service in _services.Values.ToList())
					StopService(service);
				foreach (var dialog in Dialogs.ToList())
					dialog.Dismiss();
				lock (_lock) {
					_notifications.Clear();
				}
				Application.OnTerminate();
				Application = null;
			});
			SharedPreferencesImpl.ForgetAll();
		}

		static Type FindResourceType(Assembly assembly)
		{
			var candidates = assembly.GetTypes().Where(t => t.Name == "Resource" && t.IsClass && !t.IsNested && t.GetNestedType("Id") != null).ToList();
			return candidates.OrderByDescending(t => t.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static) != null)
				.ThenByDescending(t => t.GetNestedType("Layout") == null ? 0 : t.GetNestedType("Layout").GetFields().Length).FirstOrDefault();
		}

		static void ReadManifest()
		{
			var path = AppFolder == null ? null : Path.Combine(AppFolder, "AndroidManifest.xml");
			if (path == null || !File.Exists(path)) {
				PackageName = _appAssembly.GetName().Name.ToLowerInvariant();
				return;
			}
			XNamespace android = ResourceTable.AndroidNs;
			var root = XDocument.Load(path).Root;
			PackageName = (string)root.Attribute("package") ?? _appAssembly.GetName().Name.ToLowerInvariant();
			VersionName = (string)root.Attribute(android + "versionName") ?? "1.0";
			int code;
			VersionCode = int.TryParse((string)root.Attribute(android + "versionCode"), out code) ? code : 1;
			var application = root.Element("application");
			AppLabel = application == null ? "" : (string)application.Attribute(android + "label") ?? "";
		}

		static DisplayMetrics MakeMetrics(bool tablet, Orientation orientation)
		{
			int shortSide = tablet ? 1600 : 1080, longSide = tablet ? 2560 : 1920;
			var density = tablet ? 2f : 3f;
			var landscape = orientation == Orientation.Landscape;
			return new DisplayMetrics {
				Density = density,
				ScaledDensity = density,
				DensityDpi = tablet ? DisplayMetricsDensity.Xhigh : DisplayMetricsDensity.Xxhigh,
				Xdpi = density * 160,
				Ydpi = density * 160,
				WidthPixels = landscape ? longSide : shortSide,
				HeightPixels = landscape ? shortSide : longSide
			};
		}

		static Configuration MakeConfiguration(DisplayMetrics metrics, Orientation orientation)
		{
			var widthDp = (int)(metrics.WidthPixels / metrics.Density);
			var heightDp = (int)(metrics.HeightPixels / metrics.Density);
			var smallest = Math.Min(widthDp, heightDp);
			return new Configuration {
				Orientation = orientation,
				ScreenWidthDp = widthDp,
				ScreenHeightDp = heightDp,
				SmallestScreenWidthDp = smallest,
				DensityDpi = (int)metrics.DensityDpi,
				ScreenLayout = (smallest >= 720 ? ScreenLayout.SizeXlarge : smallest >= 600 ? ScreenLayout.SizeLarge : ScreenLayout.SizeNormal) | ScreenLayout.LongYes
			};
		}

		static object CreateInstance(Type type)
		{
			try {
				return Activator.CreateInstance(type, true);
			} catch (TargetInvocationException ex) {
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		#endregion

		#region Main thread

		static Looper MainLooper
		{
			get { return Looper.MainLooper; }
		}

		public static bool IsMainThread
		{
			get { return MainLooper.IsCurrentThread; }
		}

		public static void Post(Action action)
		{
			MainLooper.Enqueue(action, 0, null);
		}

		public static void PostDelayed(Action action, long delayMillis)
		{
			MainLooper.Enqueue(action, delayMillis, null);
		}

		// Runs on the main thread and waits; its exception is rethrown here.
		public static void Invoke(Action action)
		{
			Invoke<object>(() => {
				action();
				return null;
			});
		}

		public static T Invoke<T>(Func<T> func)
		{
			ThrowUncaught();
			if (IsMainThread)
				return func();
			var result = default(T);
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim()) {
				MainLooper.Enqueue(() => {
					try {
						result = func();
					} catch (Exception ex) {
						error = ExceptionDispatchInfo.Capture(ex);
					} finally {
						done.Set();
					}
				}, 0, null);
				done.Wait();
			}
			if (error != null)
				error.Throw();
			return result;
		}

		// True once the main queue has nothing due, nothing runs, no service work is pending, and that held for a
		// short settle time. Work on other threads (HTTP requests) is not seen: use WaitUntil for those.
		public static bool WaitForIdle(TimeSpan timeout)
		{
			var deadline = DateTime.UtcNow + timeout;
			while (DateTime.UtcNow < deadline) {
				ThrowUncaught();
				if (MainLooper.IsIdle && Volatile.Read(ref _serviceWork) == 0) {
					var processed = MainLooper.ProcessedCount;
					Thread.Sleep(25);
					if (MainLooper.IsIdle && Volatile.Read(ref _serviceWork) == 0 && processed == MainLooper.ProcessedCount)
						return true;
				} else {
					Thread.Sleep(5);
				}
			}
			ThrowUncaught();
			return false;
		}

		// Evaluates the condition on the main thread until it holds (true) or the time is up (false).
		public static bool WaitUntil(Func<bool> condition, TimeSpan timeout)
		{
			var deadline = DateTime.UtcNow + timeout;
			while (true) {
				if (Invoke(condition))
					return true;
				if (DateTime.UtcNow >= deadline)
					return false;
				Thread.Sleep(20);
			}
		}

		internal static void OnUncaughtException(Exception ex)
		{
			if (_crashProcess)
				ExceptionDispatchInfo.Capture(ex).Throw();
			Console.Error.WriteLine("Uncaught exception in the app: " + ex);
			if (_uncaught == null)
				_uncaught = ex;
		}

		static void ThrowUncaught()
		{
			var ex = Interlocked.Exchange(ref _uncaught, null);
			if (ex != null)
				throw new InvalidOperationException("The app threw an uncaught exception: " + ex.Message, ex);
		}

		#endregion

		#region Activities

		public static IReadOnlyList<Activity> Activities
		{
			get { return Invoke(() => _activities.ToList()); }
		}

		// The top activity, or null when the app has none (e.g. its last activity finished).
		public static Activity CurrentActivity
		{
			get { return Invoke(() => _activities.LastOrDefault()); }
		}

		static Activity Top
		{
			get { return _activities.LastOrDefault(); }
		}

		internal static void StartActivityFrom(Context from, Intent intent)
		{
			var copy = new Intent(intent);
			Post(() => Launch(copy));
		}

		static Type ResolveComponent(Intent intent, Type baseType)
		{
			if (intent.Component != null) {
				if (intent.Component.ManagedType != null)
					return intent.Component.ManagedType;
				return AppTypes(baseType).FirstOrDefault(t => string.Equals(t.FullName, intent.Component.ClassName, StringComparison.OrdinalIgnoreCase));
			}
			if (intent.Action == null)
				return null;
			// Implicit intents match on the action alone here. Android also matches categories and
			// data, and StartActivity needs the filter to list android.intent.category.DEFAULT.
			return AppTypes(baseType).FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => f.Actions != null && f.Actions.Contains(intent.Action)));
		}

		static IEnumerable<Type> AppTypes(Type baseType)
		{
			return _appAssembly == null ? Enumerable.Empty<Type>() : _appAssembly.GetTypes().Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract);
		}

		static void Launch(Intent intent)
		{
			if (Application == null)
				return;
			var type = ResolveComponent(intent, typeof(Activity));
			if (type == null) {
				// An intent that resolves to no activity is dropped silently here, while Android's
				// StartActivity throws ActivityNotFoundException.
				return;
			}
			var attribute = type.GetCustomAttribute<ActivityAttribute>(false);
			var launchMode = attribute == null ? LaunchMode.Multiple : attribute.LaunchMode;
			var flags = intent.Flags;
			var singleTop = (flags & ActivityFlags.SingleTop) != 0 || launchMode != LaunchMode.Multiple;
			// SingleInstance is handled like SingleTask within the one activity list. Android puts
			// a singleInstance activity alone in a task of its own.
			var clearTop = (flags & ActivityFlags.ClearTop) != 0 || launchMode == LaunchMode.SingleTask || launchMode == LaunchMode.SingleInstance;
			var top = Top;
			var toFinish = new List<Activity>();
			if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0) {
				toFinish.AddRange(Enumerable.Reverse(_activities));
			} else if (clearTop && _activities.Any(a => a.GetType() == type && !a.IsFinishing)) {
				var existing = _activities.Last(a => a.GetType() == type && !a.IsFinishing);
				var above = _activities.Skip(_activities.IndexOf(existing) + 1).Reverse().ToList();
				if (singleTop) {
					DeliverNewIntent(existing, intent, above);
					return;
				}
				toFinish.AddRange(above);
				toFinish.Add(existing);
			} else if (singleTop && top != null && top.GetType() == type && !top.IsFinishing) {
				DeliverNewIntent(top, intent, new List<Activity>());
				return;
			}

			if (top != null && top.IsResumed)
				top.PerformPause();
			foreach (var old in toFinish) {
				_activities.Remove(old);
				old.MarkFinishing();
			}
			var activity = (Activity)CreateInstance(type);
			activity.Attach(Application, intent);
			_activities.Add(activity);
			// A new activity always gets a null bundle here. Android passes the state saved by
			// OnSaveInstanceState when it recreates an activity.
			activity.PerformCreate(null);
			if (!activity.IsFinishing) {
				activity.PerformStart();
				activity.PerformPostCreate(null);
				activity.PerformResume();
				activity.PerformPostResume();
				activity.ScheduleOptionsMenu();
			} else {
				_activities.Remove(activity);
				Teardown(activity);
				if (top != null && _activities.Contains(top))
					BringToFront(top);
			}
			foreach (var old in toFinish)
				Teardown(old);
			if (top != null && _activities.Contains(top) && top != Top) {
				top.PerformStop();
				if (IsNoHistory(top)) {
					_activities.Remove(top);
					top.MarkFinishing();
					Teardown(top);
				}
			}
		}

		static bool IsNoHistory(Activity activity)
		{
			var attribute = activity.GetType().GetCustomAttribute<ActivityAttribute>(false);
			return (attribute != null && attribute.NoHistory) || (activity.LaunchFlags & ActivityFlags.NoHistory) != 0;
		}

		static void DeliverNewIntent(Activity target, Intent intent, List<Activity> above)
		{
			var top = Top;
			if (top != null && top.IsResumed)
				top.PerformPause();
			foreach (var activity in above) {
				_activities.Remove(activity);
				activity.MarkFinishing();
			}
			if (target.State == Activity.StateCreated) {
				target.PerformRestart();
				target.PerformStart();
			}
			target.PerformNewIntent(intent);
			target.PerformResume();
			target.PerformPostResume();
			foreach (var activity in above)
				Teardown(activity);
		}

		static void BringToFront(Activity activity)
		{
			if (activity.State == Activity.StateCreated) {
				activity.PerformRestart();
				activity.PerformStart();
			}
			if (activity.State == Activity.StateStarted) {
				activity.PerformResume();
				activity.PerformPostResume();
			}
		}

		static void Teardown(Activity activity)
		{
			if (activity.State == Activity.StateResumed)
				activity.PerformPause();
			if (activity.State == Activity.StateStarted)
				activity.PerformStop();
			if (activity.State != Activity.StateDestroyed)
				activity.PerformDestroy();
			foreach (var dialog in Dialogs.Where(d => d.OwnerActivity == activity).ToList())
				dialog.Dismiss();
		}

		internal static void FinishActivity(Activity activity)
		{
			if (activity.State == Activity.StateDestroyed)
				return;
			var wasTop = activity == Top;
			_activities.Remove(activity);
			if (activity.State == Activity.StateResumed)
				activity.PerformPause();
			if (wasTop && Top != null)
				BringToFront(Top);
			Teardown(activity);
		}

		public static IMenu GetOptionsMenu(Activity activity)
		{
			return Invoke(() => activity.OptionsMenu);
		}

		#endregion

		#region Host input

		// Back key: cancels the top dialog (when cancelable), else closes an open drawer, else OnBackPressed.
		public static bool PressBack()
		{
			return Invoke(() => {
				var activity = Top;
				var dialog = _dialogs.LastOrDefault(d => d.OwnerActivity == null || d.OwnerActivity == activity);
				if (dialog != null) {
					if (dialog.Cancelable)
						dialog.Cancel();
					return true;
				}
				if (activity == null)
					return false;
				var drawer = FindViews<Android.Support.V4.Widget.DrawerLayout>(activity.Window.DecorView).FirstOrDefault(d => d.IsAnyDrawerOpen);
				if (drawer != null) {
					drawer.CloseDrawers();
					return true;
				}
				activity.OnBackPressed();
				return true;
			});
		}

		// Picks an options menu item of the current activity (Android.Resource.Id.Home = the action bar's home/up button).
		// An item with an action view gets a click on that view instead.
		public static bool SelectMenuItem(int itemId)
		{
			return Invoke(() => {
				var activity = Top;
				if (activity == null)
					return false;
				IMenuItem item;
				if (itemId == Android.Resource.Id.Home) {
					item = new MenuItemImpl(activity, 0, itemId, 0, "Home");
				} else {
					item = activity.OptionsMenu == null ? null : activity.OptionsMenu.FindItem(itemId);
					if (item == null || !item.IsVisible || !item.IsEnabled)
						return false;
					if (item.ActionView != null)
						return item.ActionView.PerformClick();
				}
				return activity.DispatchOptionsItemSelected(item);
			});
		}

		// A tap (down and up at its centre) on a shown, enabled view.
		public static bool Tap(View view)
		{
			return Invoke(() => {
				if (!view.IsShown || !view.Enabled)
					return false;
				var x = view.MeasuredWidth / 2f;
				var y = view.MeasuredHeight / 2f;
				var now = System.Environment.TickCount64;
				view.DispatchTouchEvent(MotionEvent.Obtain(now, now, MotionEventActions.Down, x, y, MetaKeyStates.None));
				view.DispatchTouchEvent(MotionEvent.Obtain(now, now + 50, MotionEventActions.Up, x, y, MetaKeyStates.None));
				return true;
			});
		}

		// Picks a list/grid item (as a tap on its row does).
		public static bool ClickItem(AdapterView adapterView, int position)
		{
			return Invoke(() => {
				var adapter = adapterView.RawAdapter;
				if (adapter == null || position < 0 || position >= adapter.Count || !adapterView.IsShown)
					return false;
				var listAdapter = adapter as IListAdapter;
				if (listAdapter != null && !listAdapter.IsEnabled(position))
					return false;
				return adapterView.PerformItemClick(adapterView.GetChildAt(position), position, adapter.GetItemId(position));
			});
		}

		public static void TypeText(TextView view, string text)
		{
			Invoke(() => view.Text = text);
		}

		// A two-finger pinch on the view: the fingers' distance is multiplied by scale.
		public static void Pinch(View view, float scale)
		{
			Invoke(() => {
				float cx = view.MeasuredWidth / 2f, cy = view.MeasuredHeight / 2f;
				var start = 100 * Metrics.Density;
				var now = System.Environment.TickCount64;
				Func<float, MotionEventActions, MotionEvent> two = (span, action) => MotionEvent.ObtainMultiPointer(now, now, action, new[] { cx - span / 2, cx + span / 2 }, new[] { cy, cy });
				view.DispatchTouchEvent(MotionEvent.Obtain(now, now, MotionEventActions.Down, cx - start / 2, cy, MetaKeyStates.None));
				view.DispatchTouchEvent(two(start, (MotionEventActions)((int)MotionEventActions.PointerDown | (1 << 8))));
				const int steps = 6;
				for (var i = 1; i <= steps; i++)
					view.DispatchTouchEvent(two(start + (start * scale - start) * i / steps, MotionEventActions.Move));
				view.DispatchTouchEvent(two(start * scale, (MotionEventActions)((int)MotionEventActions.PointerUp | (1 << 8))));
				view.DispatchTouchEvent(MotionEvent.Obtain(now, now, MotionEventActions.Up, cx - start * scale / 2, cy, MetaKeyStates.None));
			});
		}

		// Rotates the device: resources switch to values-land/-port and every activity (and its fragments) gets
		// OnConfigurationChanged. Activities are not recreated here.
		public static void SetOrientation(Orientation orientation)
		{
			Invoke(() => {
				Metrics = MakeMetrics(_isTablet, orientation);
				_configuration = MakeConfiguration(Metrics, orientation);
				AppResources.UpdateConfiguration(_configuration, Metrics);
				var config = new Configuration(_configuration);
				Application.OnConfigurationChanged(config);
				foreach (var activity in _activities.ToList())
					activity.PerformConfigurationChanged(config);
			});
		}

		internal static IEnumerable<T> FindViews<T>(View root) where T : View
		{
			if (root is T)
				yield return (T)root;
			var group = root as ViewGroup;
			if (group == null)
				yield break;
			for (var i = 0; i < group.ChildCount; i++)
				foreach (var found in FindViews<T>(group.GetChildAt(i)))
					yield return found;
		}

		#endregion

		#region Dialogs, toasts, notifications, external intents, media

		// Shown dialogs, the most recent last.
		public static IReadOnlyList<Dialog> Dialogs
		{
			get { lock (_lock) return _dialogs.ToList(); }
		}

		internal static void AddDialog(Dialog dialog)
		{
			lock (_lock)
				_dialogs.Add(dialog);
		}

		internal static void RemoveDialog(Dialog dialog)
		{
			lock (_lock)
				_dialogs.Remove(dialog);
		}

		// Presses a button of the top alert dialog by its text, or by its index in AlertDialog.Buttons.
		public static void PressDialogButton(string text)
		{
			Invoke(() => {
				var dialog = TopAlert();
				var button = dialog.Buttons.FirstOrDefault(b => b.Text == text);
				if (button == null)
					throw new InvalidOperationException("The dialog has no button \"" + text + "\"");
				dialog.PressButton(button);
			});
		}

		static AlertDialog TopAlert()
		{
			var dialog = _dialogs.LastOrDefault() as AlertDialog;
			if (dialog == null)
				throw new InvalidOperationException("No alert dialog is shown");
			return dialog;
		}

		public static IReadOnlyList<Notification> Notifications
		{
			get { lock (_lock) return _notifications.ToList(); }
		}

		internal static void PostNotification(Notification notification)
		{
			lock (_lock) {
				_notifications.RemoveAll(n => n.Id == notification.Id && n.Tag == notification.Tag);
				_notifications.Add(notification);
			}
		}

		internal static void CancelNotification(string tag, int id)
		{
			lock (_lock)
				_notifications.RemoveAll(n => n.Id == id && n.Tag == tag);
		}

		// Taps a posted notification: sends its content intent, and removes it when it auto-cancels.
		public static void OpenNotification(Notification notification)
		{
			Invoke(() => {
				if ((notification.Flags & NotificationFlags.AutoCancel) != 0)
					CancelNotification(notification.Tag, notification.Id);
				if (notification.ContentIntent != null)
					notification.ContentIntent.Send();
			});
		}

		#endregion

		#region Services and push

		internal static ComponentName StartServiceFrom(Context from, Intent intent)
		{
			var type = ResolveComponent(intent, typeof(Service));
			if (type == null)
				return null;
			var copy = new Intent(intent);
			Post(() => {
				if (Application == null)
					return;
				Service service;
				if (!_services.TryGetValue(type, out service)) {
					service = (Service)CreateInstance(type);
					service.Application = Application;
					_services[type] = service;
					service.OnCreate();
				}
				service.LastStartId++;
				service.OnStartCommand(copy, 0, service.LastStartId);
			});
			return new ComponentName(PackageName, type.FullName);
		}

		internal static void StopService(Service service)
		{
			Service running;
			if (!_services.TryGetValue(service.GetType(), out running) || running != service)
				return;
			_services.Remove(service.GetType());
			service.OnDestroy();
		}

		internal static void ServiceWorkStarted()
		{
			Interlocked.Increment(ref _serviceWork);
		}

		internal static void ServiceWorkFinished()
		{
			Interlocked.Decrement(ref _serviceWork);
		}

		public const string GcmReceiveAction = "com.google.android.c2dm.intent.RECEIVE";

		// A GCM message arrives: the app's service (or receiver) with an [IntentFilter] for
		// com.google.android.c2dm.intent.RECEIVE gets an intent carrying the data as string extras.
		public static void DeliverGcmMessage(IDictionary<string, string> data)
		{
			var intent = new Intent(GcmReceiveAction);
			intent.AddCategory(PackageName);
			foreach (var pair in data)
				intent.PutExtra(pair.Key, pair.Value);
			if (ResolveComponent(intent, typeof(Service)) != null) {
				StartServiceFrom(Application, intent);
				return;
			}
			var receiverType = ResolveComponent(intent, typeof(BroadcastReceiver));
			if (receiverType == null)
				throw new InvalidOperationException("The app has no service or receiver with an [IntentFilter] for " + GcmReceiveAction);
			Invoke(() => ((BroadcastReceiver)CreateInstance(receiverType)).OnReceive(Application, intent));
		}

		#endregion
	}
}
