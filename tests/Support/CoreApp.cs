// Test support: starts the core App with plain platform services of the tests' own, against a fresh server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using MelleRio.Core;
using QuasaDex.Core.Backup;
using QuasaDex.Core.UserPreferences;
using QuasaDex.Resources.Core.I18n;
using QuasaDex.Shared;
using SiteMonitor.Server;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MelleRio.Tests
{
	/// <summary>
	/// An MvxSetup whose Initialize builds the core App with the services registered in
	/// InitializeFirstChance. Each instance owns a server, a temp data folder and a dispatcher, and
	/// Dispose tears them down. The registrations go to the static Mvx container, and the assembly
	/// attribute above runs tests one at a time.
	/// </summary>
	public sealed class CoreApp : MvxSetup, IDisposable
	{
		public readonly SiteMonitorServer Server = SiteMonitorServer.Start(new ServerOptions { Log = null });
		/// <summary>
		/// This is the root of the file store and the gallery, and it is deleted on Dispose.
		/// </summary>
		public readonly string DataFolder = Directory.CreateTempSubdirectory("mellerio-tests").FullName;
		/// <summary>
		/// Serves as both view dispatcher and main thread dispatcher: it runs actions inline and
		/// records show and close requests.
		/// </summary>
		public readonly Dispatcher Views = new Dispatcher();
		public readonly Alerts Alerts = new Alerts();
		/// <summary>
		/// PlatformDouble, Version and FileSystem read these fields on each call through their back
		/// reference, so a test can change them after construction.
		/// </summary>
		public bool IsTablet;
		public string VersionName = "1.0";
		public ulong FreeDiskSpaceInMegabytes = 1000;
		public string GalleryFolder { get { return Path.Combine(DataFolder, "gallery"); } }

		public CoreApp(bool loggedIn = true, bool isTablet = false)
		{
			// This is set before Initialize because the core App is created during Initialize.
			IsTablet = isTablet;
			Initialize();
			if (loggedIn)
				LogIn("127.0.0.1", "demo", "demo1234");
		}

		/// <summary>
		/// Works only after Initialize, since it resolves the registered ILoginDataService from the
		/// container.
		/// </summary>
		public void LogIn(string server, string user, string password)
		{
			var login = Mvx.Resolve<ILoginDataService>();
			login.ServerUrl = server;
			login.Username = user;
			login.Password = password;
		}

		public T Resolve<T>() where T : class
		{
			return Mvx.Resolve<T>();
		}

		protected override IMvxApplication CreateApp()
		{
			return new App();
		}

		protected override IMvxViewDispatcher CreateViewDispatcher()
		{
			return Views;
		}

		protected override IEnumerable<System.Reflection.Assembly> GetViewAssemblies()
		{
			// No view assemblies are given, so view model requests only end up in the Dispatcher's
			// list.
			return new System.Reflection.Assembly[0];
		}

		/// <summary>
		/// MvxSetup runs this before CreateApp, so every service the App resolves is already
		/// registered.
		/// </summary>
		protected override void InitializeFirstChance()
		{
			Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(Views);
			Cirrious.MvvmCross.Plugins.Messenger.PluginLoader.Instance.EnsureLoaded();
			Cirrious.MvvmCross.Plugins.Json.PluginLoader.Instance.EnsureLoaded();
			Cirrious.MvvmCross.Plugins.Network.PluginLoader.Instance.EnsureLoaded();
			// The file store is rooted at DataFolder, so files the app writes go there and are
			// removed on Dispose.
			Mvx.RegisterSingleton<IMvxFileStore>(new MvxFileStore(DataFolder));
			Mvx.RegisterSingleton<INMStringsService>(new KeyStrings());
			// A single in-memory Preferences instance backs both device info and login data.
			var preferences = new Preferences();
			Mvx.RegisterSingleton<IUserPreferencesService>(preferences);
			Mvx.RegisterSingleton<IPlatformService>(new PlatformDouble(this));
			Mvx.RegisterSingleton<IVersionService>(new Version(this));
			Mvx.RegisterSingleton<IAlertService>(Alerts);
			Mvx.RegisterSingleton<IDeviceInfoService>(new DeviceInfo(preferences));
			Mvx.RegisterSingleton<ILoginDataService>(new LoginData(preferences));
			Mvx.RegisterSingleton<IBackupService>(new NoBackup());
			Mvx.RegisterSingleton<IFileSystemService>(new FileSystem(this));
			Mvx.RegisterSingleton<ICameraRollService>(new Gallery(GalleryFolder));
			Mvx.RegisterSingleton<IAssetBundleService>(new Assets());
			// Lazy construction resolves Push's five constructor services when it is first used,
			// after they have all been registered.
			Mvx.LazyConstructAndRegisterSingleton<IPlatformPushService, Push>();
			var certificates = new SelfSignedCertificateService();
			certificates.RegisterSelfSignedCertificate(new X509Certificate(File.ReadAllBytes(Path.Combine(Paths.Root, "MelleRio.UI.Droid/Assets/sitemonitor_ca.crt"))));
		}

		public void Dispose()
		{
			// Polling and image updates stop before the server and folder go away; DeleteFolder
			// still retries in case a write is finishing.
			Mvx.Resolve<IDataPollingService>().StopPolling();
			Mvx.Resolve<ICameraImageUpdateService>().StopImageUpdate();
			Server.Dispose();
			Paths.DeleteFolder(DataFolder);
		}

		#region the tests' platform

		/// <summary>
		/// Every key comes back as its own text, so tests compare shown texts against keys.
		/// </summary>
		class KeyStrings : INMStringsService
		{
			public string GetString(string key) { return key; }
		}

		class PlatformDouble : IPlatformService
		{
			readonly CoreApp _app;
			public PlatformDouble(CoreApp app) { _app = app; }
			public string Platform => "Android";
			public bool IsTablet => _app.IsTablet;
			public bool IsPhone => !_app.IsTablet;
			public bool IsUsingSideMenuForInfoViewModel => true;
		}

		class Version : IVersionService
		{
			readonly CoreApp _app;
			public Version(CoreApp app) { _app = app; }
			public string CurrentVersionName => _app.VersionName;
			public string CurrentVersionCode => "1";
			public string CurrentVersionString => _app.VersionName + " (1)";
		}

		/// <summary>
		/// Values live in memory only. Reading a key with another type than it was stored with
		/// throws InvalidCastException from the cast. Lists are copied on put and on get, so
		/// callers never share the stored list.
		/// </summary>
		class Preferences : IUserPreferencesService
		{
			readonly Dictionary<string, object> _values = new Dictionary<string, object>();
			public void PutString(string key, string value) { _values[key] = value; }
			public string GetString(string key) { return _values.TryGetValue(key, out var value) ? (string)value : null; }
			public void PutBool(string key, bool value) { _values[key] = value; }
			public bool GetBool(string key, bool defaultValue) { return _values.TryGetValue(key, out var value) ? (bool)value : defaultValue; }
			public void PutFloat(string key, float value) { _values[key] = value; }
			public float GetFloat(string key, float defaultValue) { return _values.TryGetValue(key, out var value) ? (float)value : defaultValue; }
			public void PutList(string key, IList<string> value) { _values[key] = value.ToList(); }
			public IList<string> GetList(string key, IList<string> defaultValue) { return _values.TryGetValue(key, out var value) ? ((List<string>)value).ToList() : defaultValue; }
		}

		class DeviceInfo : AbstractDeviceInfoService
		{
			public DeviceInfo(IUserPreferencesService preferences) : base(preferences) { }
			public override string DeviceName => "Test phone";
			public override string DeviceType => "Android";
		}

		class LoginData : AbstractLoginDataService
		{
			public LoginData(IUserPreferencesService preferences) : base(preferences) { }
			public override void InitializeLoginDataForFirstLaunch() { }
			public override void MigrateLoginDataFromVersion1x() { }
		}

		class NoBackup : IBackupService
		{
			public void SetSkipBackupAttribute(string filename, bool skipBackup) { }
		}

		class FileSystem : IFileSystemService
		{
			readonly CoreApp _app;
			public FileSystem(CoreApp app) { _app = app; }
			public ulong GetFreeDiskSpaceInMegabytes() { return _app.FreeDiskSpaceInMegabytes; }
		}

		public class Gallery : ICameraRollService
		{
			readonly string _folder;
			/// <summary>
			/// CreateDirectory makes the folder if needed and returns it, and its full path is
			/// kept.
			/// </summary>
			public Gallery(string folder) { _folder = Directory.CreateDirectory(folder).FullName; }
			public void WriteImageToCameraRoll(Image image, Action onSucceeded, Action onFailed, Action onPermissionDenied)
			{
				// Overwrites any file of the same name and calls only onSucceeded.
				File.Copy(image.FileUrl, Path.Combine(_folder, Path.GetFileName(image.FileUrl)), true);
				onSucceeded();
			}
			public void WriteVideoToCameraRoll(Uri videoUrl, Action onSucceeded, Action onFailed, Action onPermissionDenied)
			{
				File.Copy(videoUrl.LocalPath, Path.Combine(_folder, Path.GetFileName(videoUrl.LocalPath)), true);
				onSucceeded();
			}
		}

		class Assets : AbstractAssetBundleService
		{
			/// <summary>
			/// Asset names resolve to files in the Android project's Assets folder under the
			/// repository root.
			/// </summary>
			public override string PathForAssetWithName(string assetName) { return Path.Combine(Paths.Root, "MelleRio.UI.Droid/Assets", assetName); }
			public override Stream Open(string pathName) { return File.OpenRead(PathForAssetWithName(pathName)); }
		}

		public class Push : AbstractPlatformPushService
		{
			public Push(IPushSettingsService pushSettingsService, IAlertService alertService, ILoginDataService loginDataService,
				IEventDataService eventDataService, IEventViewModelDispatcherService eventDispatcherService)
				: base(pushSettingsService, alertService, loginDataService, eventDataService, eventDispatcherService) { }
			/// <summary>
			/// Registration completes at once with a fixed token, reported through the base class.
			/// </summary>
			public override void RegisterForPushNotifications() { PlatformDidRegisterForPushNotificationsWithToken("test-token", true); }
			protected override void DidRegisterForPushNotifications() { }
		}

		#endregion
	}

	/// <summary>Runs main thread actions at once and records what the view models ask to show and close.</summary>
	public sealed class Dispatcher : IMvxViewDispatcher
	{
		/// <summary>
		/// Requests is guarded by a lock in ShowViewModel and Last, because requests can arrive
		/// from threads other than the test's.
		/// </summary>
		public readonly List<MvxViewModelRequest> Requests = new List<MvxViewModelRequest>();
		public readonly List<IMvxViewModel> Closed = new List<IMvxViewModel>();

		public bool RequestMainThreadAction(Action action) { action(); return true; }

		public bool ShowViewModel(MvxViewModelRequest request) { lock (Requests) Requests.Add(request); return true; }

		public bool ChangePresentation(MvxPresentationHint hint)
		{
			// Any hint other than a close hint fails the cast.
			Closed.Add(((MvxClosePresentationHint)hint).ViewModelToClose);
			return true;
		}

		public MvxViewModelRequest Last<T>()
		{
			// Returns the latest request for view model type T, or null if there is none.
			lock (Requests) return Requests.LastOrDefault(r => r.ViewModelType == typeof(T));
		}

		/// <summary>Builds the view model of a request as the presenter does.</summary>
		public T Load<T>(MvxViewModelRequest request) where T : MelleRioViewModel
		{
			// The view model is built from the request's parameters, then OnViewModelWillAppear is
			// called as a shown view would call it.
			var viewModel = (T)Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
			viewModel.OnViewModelWillAppear();
			return viewModel;
		}

		public T Show<T>(object parameters = null) where T : MelleRioViewModel
		{
			// Show builds the view model directly and adds nothing to Requests.
			return Load<T>(new MvxViewModelRequest(typeof(T), new MvxBundle(parameters.ToSimplePropertyDictionary()), null, null));
		}
	}

	/// <summary>
	/// Info alerts are dismissed at once. Confirmations keep their callbacks in Confirm and Decline
	/// for the test to call.
	/// </summary>
	public sealed class Alerts : AbstractAlertService
	{
		public readonly List<string> Shown = new List<string>();
		public Action Confirm, Decline;

		public override void ShowInfoAlertOnMainThread(string title, string message, Action onDismiss = null)
		{
			// For example, title "T" and message "M" are stored as "T: M".
			lock (Shown) Shown.Add(title + ": " + message);
			onDismiss?.Invoke();
		}

		public override void ShowConfirmationAlertOnMainThread(string title, string message, string buttonTextConfirm, string buttonTextDecline, Action onConfirm, Action onDecline)
		{
			// For example, "T: M [Show/Cancel]" for confirm text Show and decline text Cancel.
			lock (Shown) Shown.Add(title + ": " + message + " [" + buttonTextConfirm + "/" + buttonTextDecline + "]");
			Confirm = onConfirm;
			Decline = onDecline;
		}

		public string Last
		{
			get { lock (Shown) return Shown.LastOrDefault(); }
		}
	}

	public static class Paths
	{
		/// <summary>
		/// FindRoot climbs from the test binaries' folder to the one holding MelleRio.sln. At the
		/// filesystem root GetDirectoryName returns null, and Path.Combine then throws.
		/// </summary>
		public static readonly string Root = FindRoot();

		/// <summary>Deletes a test's data folder; a service may still be finishing a write into it.</summary>
		public static void DeleteFolder(string folder)
		{
			// Makes up to 20 attempts 100 ms apart, about 2 s; the 20th IOException escapes
			// because the filter no longer matches.
			for (var attempt = 1; ; attempt++)
			{
				try
				{
					Directory.Delete(folder, true);
					return;
				}
				catch (IOException) when (attempt < 20)
				{
					Thread.Sleep(100);
				}
			}
		}

		static string FindRoot()
		{
			var folder = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(folder, "MelleRio.sln")))
				folder = Path.GetDirectoryName(folder);
			return folder;
		}
	}

	public static class Wait
	{
		/// <summary>Waits until the condition holds (the services answer on worker threads).</summary>
		public static void Until(Func<bool> condition, int seconds = 10)
		{
			// Checks every 20 ms and throws only after a failed check past the deadline.
			var deadline = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.UtcNow > deadline)
					throw new TimeoutException("Condition not met in " + seconds + " s");
				Thread.Sleep(20);
			}
		}

		public static T For<T>(System.Threading.Tasks.Task<T> task, int seconds = 10)
		{
			// A timeout throws TimeoutException, and a faulted task makes Wait throw
			// AggregateException, which Calls.Failure unwraps.
			if (!task.Wait(TimeSpan.FromSeconds(seconds)))
				throw new TimeoutException();
			return task.Result;
		}
	}
}
