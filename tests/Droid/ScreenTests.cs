/*
 * Drives the Android app end to end through DroidApp. Each test starts a fresh app, logged in
 * unless logIn is false, with its own server and data folder. It then acts through taps, list item
 * clicks, back presses and push messages, and checks the activities, the visible fragments, the
 * dialogs and the server's stored data. Views are read inside ActivityThread.Invoke or polled with
 * app.WaitFor, because the app answers asynchronously. Tap, Item and WaitFor also wait for idle
 * before returning. Disposing the app at the end of each using block stops the activity thread and
 * deletes the data folder, so no test starts from another's state.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Android.App;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MelleRio.Core;
using MelleRio.UI.Droid;
using Xunit;

namespace MelleRio.Tests.Droid
{
	/// <summary>What the screens add to the view models: the start, bindings, the presenter's routing, navigation, the drawer, push and crash reports.</summary>
	public class ScreenTests
	{
		/// <summary>
		/// InfoListView is left out, so on the phone Single() sees only the one screen fragment.
		/// </summary>
		static List<Fragment> Shown(DroidApp app)
		{
			return ActivityThread.Invoke(() => ((FragmentActivity)app.Current).SupportFragmentManager.Fragments.Where(f => f.IsAdded && !f.IsHidden && !(f is InfoListView)).ToList());
		}

		/// <summary>
		/// The cast throws if the current activity is not an ActionBarActivity.
		/// </summary>
		static string Title(DroidApp app)
		{
			return ActivityThread.Invoke(() => ((Android.Support.V7.App.ActionBarActivity)app.Current).SupportActionBar.Title);
		}

		/// <summary>
		/// The drawer is opened first because Find skips views that are not shown, and the
		/// infoListView sits inside the drawer.
		/// </summary>
		static void OpenDrawerItem(DroidApp app, int position)
		{
			ActivityThread.Invoke(() => app.Current.FindViewById<DrawerLayout>(Resource.Id.sites_view_menu_drawer).OpenDrawer(GravityCompat.Start));
			app.Item(Resource.Id.infoListView, position);
		}

		[Fact]
		public void TheStartShowsTheLoginWithItsBindingsThenTheSitesWhileTheLoginIsStored()
		{
			using (var app = new DroidApp(logIn: false))
			{
				// With logIn false, Start stops at the login activity.
				Assert.IsType<LoginView>(app.Current);
				app.Type(Resource.Id.LoginServerAddress, "https://127.0.0.1/");
				Assert.Equal("127.0.0.1", ActivityThread.Invoke(() => app.Find<EditText>(Resource.Id.LoginServerAddress).Text));

				// A wrong password brings up the failure alert instead of SitesView; LogIn returns
				// once either one appears.
				app.LogIn("wrong");
				Assert.Equal("Login failed. Please check your user name and password.", app.Alert.Message);
				ActivityThread.PressDialogButton("OK");
				app.WaitFor(() => app.Find<EditText>(Resource.Id.LoginPassword).Text == ""); // cleared after the alert

				app.LogIn("demo1234");
				// The login activity is replaced rather than left under SitesView, so only one
				// activity remains; the list then fills with the server's 3 rows.
				Assert.IsType<SitesView>(app.Current);
				Assert.Single(ActivityThread.Activities);
				app.WaitFor(() => app.Find<ListView>(Resource.Id.sitesViewList)?.ChildCount == 3);

				// Restart keeps the data folder, so the stored login skips the login screen.
				app.Restart();
				Assert.IsType<SitesView>(app.Current);
			}
		}

		[Fact]
		public void ThePhoneStackPushesTheCameraListAndDetailAndPopsBackToItsRoot()
		{
			using (var app = new DroidApp())
			{
				// The rows must be laid out first, or GetChildAt(0) returns null.
				app.WaitFor(() => app.Find<ListView>(Resource.Id.sitesViewList)?.ChildCount == 3);
				ActivityThread.Invoke(() => app.Find<ListView>(Resource.Id.sitesViewList).GetChildAt(0).FindViewById(Resource.Id.mehrButton).PerformClick());
				app.WaitFor(() => Shown(app).Single() is CameraListView);
				app.WaitFor(() => app.Find<ListView>(Resource.Id.cameraListView)?.ChildCount == 3);
				// The camera list has no screenshot item; FindItem returns null for it.
				Assert.False(ActivityThread.Invoke(() => ActivityThread.GetOptionsMenu(app.Current).FindItem(Resource.Id.menu_sites_grid_screenshot) != null));
				app.Item(Resource.Id.cameraListView, 1);
				app.WaitFor(() => Shown(app).Single() is CameraDetailView);
				// The test waits until the screenshot item is enabled, not merely present.
				app.WaitFor(() => ActivityThread.GetOptionsMenu(app.Current).FindItem(Resource.Id.menu_sites_grid_screenshot).IsEnabled);
				// the hidden cards and list stay hidden when the app comes back from the background
				ActivityThread.Invoke(() => ((FragmentActivity)app.Current).SupportFragmentManager.Fragments.Where(f => f.IsHidden).ToList().ForEach(f => { f.OnStop(); f.OnStart(); }));
				// The subtitle and the events badge, a BadgeableImageView whose Text holds the
				// count, come from the server's data for this camera.
				Assert.Equal("Warehouse North", ActivityThread.Invoke(() => ((Android.Support.V7.App.ActionBarActivity)app.Current).SupportActionBar.Subtitle));
				Assert.Equal("3", ActivityThread.Invoke(() => ((BadgeableImageView)MenuItemCompat.GetActionView(ActivityThread.GetOptionsMenu(app.Current).FindItem(Resource.Id.menu_sites_grid_events))).Text));

				// Each back press pops one level: detail to list, list to the SitesCardView root,
				// and the last press closes the only activity.
				ActivityThread.PressBack();
				app.WaitFor(() => Shown(app).Single() is CameraListView);
				ActivityThread.PressBack();
				app.WaitFor(() => Shown(app).Single() is SitesCardView);
				ActivityThread.PressBack();
				app.WaitFor(() => !ActivityThread.Activities.Any());
			}
		}

		[Fact]
		public void TheFullscreenImageTakesATapWhileNotZoomedIn()
		{
			using (var app = new DroidApp())
			{
				app.WaitFor(() => app.Find<ListView>(Resource.Id.sitesViewList)?.ChildCount == 3);
				// The detail's image URL is set asynchronously, hence the wait before tapping it.
				app.Tap(Resource.Id.camera1LiveImageView);
				app.WaitFor(() => app.Find<ZoomableMvxImageView>(Resource.Id.LiveImageView)?.ImageUrl != null);
				app.Tap(Resource.Id.LiveImageView);
				// The fullscreen activity reuses the LiveImageView id and turns zoom on.
				app.WaitFor(() => app.Current is CameraDetailFullscreenView && app.Find<ZoomableMvxImageView>(Resource.Id.LiveImageView)?.ZoomEnabled == true);
				var image = app.Find<ZoomableMvxImageView>(Resource.Id.LiveImageView);
				var clicks = 0;
				// The handler is attached on the main thread's side. A count of 1 shows that a tap
				// at the default zoom reaches Click.
				ActivityThread.Invoke(() => image.Click += (sender, e) => clicks++);
				app.Tap(Resource.Id.LiveImageView);
				Assert.Equal(1, clicks);
			}
		}

		[Fact]
		public void TheTabletGridSplitsIntoListAndDetailAndGoesBack()
		{
			using (var app = new DroidApp(isTablet: true))
			{
				// Tablets get the sites grid instead of the list; the wait is for its 6 cells.
				app.WaitFor(() => app.Find<GridView>(Resource.Id.sitesGridView)?.ChildCount == 6);
				app.Item(Resource.Id.sitesGridView, 1);
				app.WaitFor(() => Shown(app).OfType<CameraDetailView>().Any() && Shown(app).OfType<CameraListView>().Any());
				// The split hides region1 with Gone and takes the grid out of the visible
				// fragments.
				Assert.Equal(ViewStates.Gone, ActivityThread.Invoke(() => app.Current.FindViewById(Resource.Id.sites_view_region1).Visibility));
				Assert.Empty(Shown(app).OfType<SitesGridView>());

				// A single back press undoes the whole split: the grid and region1 come back, and
				// list and detail leave the visible set.
				ActivityThread.PressBack();
				app.WaitFor(() => Shown(app).OfType<SitesGridView>().Any());
				Assert.Equal(ViewStates.Visible, ActivityThread.Invoke(() => app.Current.FindViewById(Resource.Id.sites_view_region1).Visibility));
				Assert.Empty(Shown(app).OfType<CameraListView>());
				Assert.Empty(Shown(app).OfType<CameraDetailView>());

				// the full width map clears the split's list and detail
				app.Item(Resource.Id.sitesGridView, 0);
				// Waits for the split, so the map switch below has a list and detail to clear.
				app.WaitFor(() => Shown(app).OfType<CameraDetailView>().Any());
				OpenDrawerItem(app, 1);
				app.WaitFor(() => Shown(app).OfType<SitesMapView>().Any());
				// The exact sequence shows the map is the only visible fragment.
				Assert.Equal(new[] { typeof(SitesMapView) }, Shown(app).Select(f => f.GetType()));
				Assert.Equal(ViewStates.Visible, ActivityThread.Invoke(() => app.Current.FindViewById(Resource.Id.sites_view_region1).Visibility));
			}
		}

		[Fact]
		public void TheDrawerSwitchesTheViewModesAndOpensTheTexts()
		{
			using (var app = new DroidApp())
			{
				// Picking an item closes the drawer, and the action bar title follows the chosen
				// mode.
				OpenDrawerItem(app, 1);
				app.WaitFor(() => Shown(app).OfType<SitesMapView>().Any());
				Assert.False(ActivityThread.Invoke(() => app.Current.FindViewById<DrawerLayout>(Resource.Id.sites_view_menu_drawer).IsDrawerOpen(GravityCompat.Start)));
				Assert.Equal("Map", Title(app));

				OpenDrawerItem(app, 2);
				app.WaitFor(() => Shown(app).OfType<EventListView>().Any());
				Assert.Equal("Events", Title(app));
				// Position 4 opens the imprint as its own activity, unlike the modes, which stay
				// fragments in SitesView.
				OpenDrawerItem(app, 4);
				app.WaitFor(() => app.Current is ImprintView);
				// The HTML is loaded after the activity appears, so the test polls for the
				// heading.
				app.WaitFor(() => app.Find<WebView>(Resource.Id.webView).Data?.Contains("<h1>Imprint</h1>") == true);
				ActivityThread.PressBack();
				app.WaitFor(() => app.Current is SitesView);
			}
		}

		[Fact]
		public void APushAlarmOverAnotherScreenShowsItsEventInTheSites()
		{
			using (var app = new DroidApp())
			{
				// Waits until push registration after login has stored an enabled setting on the
				// server whose token starts with the expected prefix.
				app.WaitFor(() => app.Server.Store.NotificationSettings.Values.Any(s => s.Enabled && s.DeviceToken.StartsWith("APA91b")));
				// The account activity is opened so that the alarm arrives over another screen.
				OpenDrawerItem(app, 3);
				app.WaitFor(() => app.Current is AccountDetailView);

				// With an activity in the foreground, the message shows an alert rather than a
				// notification.
				ActivityThread.DeliverGcmMessage(new Dictionary<string, string> { { "alarmId", "3002" }, { "message", "Motion at Depot South" } });
				app.WaitFor(() => app.Alert != null);
				Assert.Equal(new[] { "Alarm", "Motion at Depot South" }, new[] { app.Alert.Title, app.Alert.Message });
				// Show routes to SitesView with that alarm's event detail, leaving SitesView as
				// the only activity.
				ActivityThread.PressDialogButton("Show");
				app.WaitFor(() => app.Current is SitesView && Shown(app).OfType<EventDetailView>().Any());
				Assert.Equal(new[] { typeof(SitesView) }, ActivityThread.Activities.Select(a => a.GetType()));
				Assert.Equal("3002", ActivityThread.Invoke(() => Shown(app).OfType<EventDetailView>().Single().ViewModel.Item.AlarmId));

				// A second alarm declined with Cancel leaves the shown event at 3002.
				ActivityThread.DeliverGcmMessage(new Dictionary<string, string> { { "alarmId", "3001" }, { "message", "Motion at the gate" } });
				app.WaitFor(() => app.Alert != null);
				ActivityThread.PressDialogButton("Cancel");
				Assert.Equal("3002", ActivityThread.Invoke(() => Shown(app).OfType<EventDetailView>().Single().ViewModel.Item.AlarmId));
			}
		}

		[Fact]
		public void ANotificationOpensItsEventWhenTheAppIsInTheBackground()
		{
			using (var app = new DroidApp())
			{
				// Back on the root leaves no activity, so the next message goes to the
				// notification bar.
				ActivityThread.PressBack();
				app.WaitFor(() => !ActivityThread.Activities.Any());
				ActivityThread.DeliverGcmMessage(new Dictionary<string, string> { { "alarmId", "3001" }, { "message", "Motion at the gate" } });
				app.WaitFor(() => ActivityThread.Notifications.Any());
				Assert.Equal("Motion at the gate", ActivityThread.Notifications.Single().ContentText);

				// Opening the notification starts SitesView again with the event for the
				// notification's alarmId.
				ActivityThread.OpenNotification(ActivityThread.Notifications.Single());
				app.WaitFor(() => app.Current is SitesView && Shown(app).OfType<EventDetailView>().Any());
				Assert.Equal("3001", ActivityThread.Invoke(() => Shown(app).OfType<EventDetailView>().Single().ViewModel.Item.AlarmId));
			}
		}

		[Fact]
		public void LoggingOutLeavesOnlyTheLoginScreen()
		{
			using (var app = new DroidApp())
			{
				OpenDrawerItem(app, 3);
				app.WaitFor(() => app.Current is AccountDetailView);
				// Logout returns to login with no other activity left and disables this device's
				// push setting on the server.
				app.Tap(Resource.Id.accountLogoutButton);
				app.WaitFor(() => app.Current is LoginView);
				Assert.Single(ActivityThread.Activities);
				Assert.False(app.Server.Store.NotificationSettings.Values.Single().Enabled);
			}
		}

		[Fact]
		public void ACrashIsWrittenToItsFileAndPostedAtTheNextStart()
		{
			using (var app = new DroidApp(logIn: false))
			{
				// The host example runs the app code in its own process on the same data folder,
				// so the crash ends that process and not the test run.
				var host = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(Paths.Root, "examples/DroidHost/bin/Debug/net10.0/DroidHost.dll"), "--data", app.DataFolder })
				{
					RedirectStandardInput = true,
					RedirectStandardOutput = true,
					RedirectStandardError = true
				});
				// The host is told to crash through its input; its output is read to the end
				// before the test waits for it to exit.
				host.StandardInput.WriteLine("crash");
				host.StandardOutput.ReadToEnd();
				host.WaitForExit();
				Assert.NotEqual(0, host.ExitCode);
				// The crash file lands in FilesFolder, which DroidApp.Start sets as the app's
				// personal folder.
				Assert.Contains("Exception", File.ReadAllText(Path.Combine(app.FilesFolder, "exception.txt")));

				// The next start posts the file to the server, tagged with the app identifier and
				// the file name.
				app.Restart();
				app.WaitFor(() => app.Server.Store.CrashReports.Any());
				var report = app.Server.Store.CrashReports.Single();
				Assert.Equal(new[] { "SiteMonitorAndroid", "exception.txt" }, new[] { report.Identifier, report.Filename });
				Assert.Contains("Exception", report.Body);
				app.WaitFor(() => !File.Exists(Path.Combine(app.FilesFolder, "exception.txt"))); // deleted once posted
			}
		}
	}
}
