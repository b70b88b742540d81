// Test support: the app started from its launcher activity on the Android stand-in, against a fresh server stand-in.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using MelleRio.UI.Droid;
using SiteMonitor.Server;

namespace MelleRio.Tests
{
	public sealed class DroidApp : IDisposable
	{
		public readonly SiteMonitorServer Server = SiteMonitorServer.Start(new ServerOptions { Log = null });
		public readonly string DataFolder = Directory.CreateTempSubdirectory("mellerio-droid").FullName;
		readonly bool _isTablet;
		/// <summary>
		/// Start overwrites these for the whole process; Dispose puts them back.
		/// </summary>
		readonly string _home = Environment.GetEnvironmentVariable("HOME");
		readonly string _documents = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");

		public DroidApp(bool isTablet = false, bool logIn = true)
		{
			_isTablet = isTablet;
			Start();
			if (logIn)
				LogIn("demo1234");
		}

		/// <summary>Starts the app from its launcher activity, as Android does (the app's data folder is kept between starts).</summary>
		public void Start()
		{
			// the app's personal folder (where its crash report file goes) is its files folder, as on Android and in the host example
			Environment.SetEnvironmentVariable("HOME", Path.GetDirectoryName(FilesFolder));
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(FilesFolder).FullName);
			ActivityThread.Start(new StartOptions
			{
				AppAssembly = typeof(Setup).Assembly,
				AppFolder = Path.Combine(Paths.Root, "MelleRio.UI.Droid"),
				DataFolder = DataFolder,
				IsTablet = _isTablet,
				CrashOnUncaughtException = false
			});
			// Returns only once a first screen shows; a session kept in DataFolder can land
			// straight on SitesView.
			WaitFor(() => Current is LoginView || Current is SitesView);
		}

		public string FilesFolder
		{
			get { return Path.Combine(DataFolder, "data", "com.ixdalin.garnovo.sitemonitor", "files"); }
		}

		public void Restart()
		{
			// DataFolder is not cleared here, so the restarted app sees what it saved before.
			ActivityThread.Stop();
			Start();
		}

		public void LogIn(string password)
		{
			Type(Resource.Id.LoginServerAddress, "127.0.0.1");
			Type(Resource.Id.LoginUserName, "demo");
			Type(Resource.Id.LoginPassword, password);
			Tap(Resource.Id.LoginButton);
			// An alert also ends the wait, so a refused login does not time out; callers check
			// Alert.
			WaitFor(() => Current is SitesView || Alert != null);
		}

		public Activity Current
		{
			get { return ActivityThread.CurrentActivity; }
		}

		/// <summary>The shown view with that id in the current activity or an open dialog.</summary>
		public T Find<T>(int id) where T : View
		{
			// Dialogs come before the activity, so a shown view in an open dialog wins over one
			// with the same id behind it; null when none is shown.
			return ActivityThread.Invoke(() => ActivityThread.Dialogs.Select(d => d.Window.DecorView)
				.Concat(new[] { Current.Window.DecorView })
				.Select(root => root.FindViewById<T>(id))
				.FirstOrDefault(view => view != null && view.IsShown));
		}

		public void Type(int id, string text)
		{
			ActivityThread.TypeText(Find<TextView>(id), text);
		}

		public void Tap(int id)
		{
			if (!ActivityThread.Tap(Find<View>(id)))
				throw new InvalidOperationException("Cannot tap " + id);
			Settle();
		}

		public void Item(int id, int position)
		{
			if (!ActivityThread.ClickItem(Find<AdapterView>(id), position))
				throw new InvalidOperationException("Cannot pick item " + position);
			Settle();
		}

		public AlertDialog Alert
		{
			// Null when no alert is showing.
			get { return ActivityThread.Invoke(() => ActivityThread.Dialogs.OfType<AlertDialog>().LastOrDefault(d => d.IsShowing)); }
		}

		public void Settle()
		{
			ActivityThread.WaitForIdle(TimeSpan.FromSeconds(10));
		}

		/// <summary>Waits (on the main thread's side) until the condition holds.</summary>
		public void WaitFor(Func<bool> condition, int seconds = 10)
		{
			if (!ActivityThread.WaitUntil(condition, TimeSpan.FromSeconds(seconds)))
				throw new TimeoutException("Condition not met in " + seconds + " s");
			Settle();
		}

		public void Dispose()
		{
			// The app stops before its data folder is deleted and the process-wide variables are
			// restored.
			ActivityThread.Stop();
			Environment.SetEnvironmentVariable("HOME", _home);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", _documents);
			Server.Dispose();
			Paths.DeleteFolder(DataFolder);
		}
	}
}
