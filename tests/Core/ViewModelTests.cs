/*
 * Drives the app's view models as a user would and checks the navigation, alerts and server state
 * that result. Each test uses a fresh CoreApp: app.Views shows view models, records the latest
 * navigation of each type with its parameters, and Load builds a view model from such a record.
 * app.Alerts keeps the alerts shown, as "title: message" strings of resource keys.
 * app.Server.Store holds the server-side data. Commands often finish on background work, so
 * results are awaited with Wait.Until instead of being checked right after Execute.
 */
using System;
using System.IO;
using System.Linq;
using Cirrious.MvvmCross.Plugins.File;
using MelleRio.Core;
using Xunit;

namespace MelleRio.Tests.Core
{
	/// <summary>The jobs through the view models as App registers them, against the server stand-in.</summary>
	public class ViewModelTests
	{
		/// <summary>
		/// Fills the site and camera data services from the server, for tests whose view models
		/// read cached sites and cameras instead of loading them. Cameras are refreshed for one
		/// site after another.
		/// </summary>
		static void LoadSitesAndCameras(CoreApp app)
		{
			var sites = app.Resolve<ISiteDataService>();
			Calls.Result<System.Collections.Generic.IList<Site>>((ok, failed) => sites.RefreshSites(ok, failed));
			foreach (var site in sites.Sites)
				Calls.Result<System.Collections.Generic.IList<Camera>>((ok, failed) => app.Resolve<ICameraDataService>().RefreshCamerasForSite(site, ok, failed));
		}

		[Fact]
		public void LoggingInShowsTheSitesAndRegistersForPush()
		{
			// The app starts logged out, so the login view runs the whole flow.
			using (var app = new CoreApp(loggedIn: false))
			{
				var login = app.Views.Show<LoginViewModel>();
				// Showing the login view also brings up the info list.
				Assert.NotNull(app.Views.Last<InfoListViewModel>());
				// The URL is entered with a scheme and a trailing slash, yet the stored ServerUrl
				// is asserted below as the bare host, so the login strips both.
				login.ServerUrl = "https://127.0.0.1/";
				login.Username = "demo";
				login.Password = "demo1234";
				login.LoginCommand.Execute();

				Wait.Until(() => app.Views.Last<SitesViewModel>() != null);
				Assert.Equal("127.0.0.1", app.Resolve<ILoginDataService>().ServerUrl);
				Assert.Equal("demo", app.Resolve<ILoginDataService>().LastUsername);
				// Push registration follows the login without any user action, so the test waits
				// for an enabled setting to appear instead of triggering it.
				Wait.Until(() => app.Server.Store.NotificationSettings.Values.Any(s => s.DeviceToken == "test-token" && s.Enabled));
				// A clean login shows no alert at all.
				Assert.Empty(app.Alerts.Shown);
			}
		}

		[Fact]
		public void LoginErrorsEndInTheirAlertAndADeprecatedVersionGoesOn()
		{
			using (var app = new CoreApp(loggedIn: false))
			{
				var login = app.Views.Show<LoginViewModel>();
				// Each attempt records the alert count first and waits for it to grow, so it
				// returns only after its own alert, whatever the timing of the login.
				Action<string, string, string> attempt = (server, user, password) =>
				{
					var alerts = app.Alerts.Shown.Count;
					login.ServerUrl = server;
					login.Username = user;
					login.Password = password;
					login.LoginCommand.Execute();
					Wait.Until(() => app.Alerts.Shown.Count > alerts);
				};
				// An empty password gets the same login_error message as a wrong one.
				attempt("127.0.0.1", "demo", "");
				Assert.Equal("common_error: login_error", app.Alerts.Last);
				attempt("127.0.0.1", "demo", "wrong");
				Assert.Equal("common_error: login_error", app.Alerts.Last);
				Wait.Until(() => login.Password == string.Empty); // cleared after the alert
				attempt("no-such-server.invalid", "demo", "demo1234");
				Assert.Equal("common_error: login_server_unavailable", app.Alerts.Last);
				app.VersionName = "0.9";
				attempt("127.0.0.1", "demo", "demo1234");
				// An unsupported version shows the update alert and never navigates to the sites.
				Assert.Equal("login_update_available: login_unsupported_app_version", app.Alerts.Last);
				Assert.Null(app.Views.Last<SitesViewModel>());

				app.VersionName = "0.95";
				attempt("127.0.0.1", "demo", "demo1234");
				// A deprecated version shows the update alert with its own message and still goes
				// on to the sites.
				Assert.Equal("login_update_available: login_deprecated_app_version", app.Alerts.Last);
				Wait.Until(() => app.Views.Last<SitesViewModel>() != null);
			}
		}

		[Fact]
		public void TheSitesCardsShowUpToThreeCamerasAndMoreOpensTheCameraList()
		{
			using (var app = new CoreApp())
			{
				// The cards view loads sites and cameras by itself, one card per site.
				var cards = app.Views.Show<SitesCardViewModel>();
				Wait.Until(() => cards.Cameras.Count == 3);
				// VisibleRows decides which cameras the polling service works on, as the last step
				// checks.
				cards.VisibleRows = new[] { 0, 1, 2 };
				// the site refresh and its message each rebuild the cards, so the card is looked up again
				Func<SiteCameraGroup> card = () => cards.Cameras.First(c => c.Site.SiteId == "1001");
				var warehouse = card();
				// A card shows the site's cameras in server order, up to three.
				Assert.Equal(new[] { "Gate", "Loading Dock", "Back Yard" }, new[] { warehouse.Camera1.Name, warehouse.Camera2.Name, warehouse.Camera3.Name });
				// The first camera gets a polled image, while the third is disconnected and gets
				// none.
				Wait.Until(() => card().ImageCamera1 != null);
				Assert.Null(card().ImageCamera3);

				// More opens the camera list with the card's siteId, and Camera2Command opens the
				// detail with the second camera's VideoInputId.
				warehouse.MoreCommand.Execute();
				Assert.Equal("1001", app.Views.Last<CameraListViewModel>().ParameterValues["siteId"]);
				warehouse.Camera2Command.Execute();
				Assert.Equal("2002", app.Views.Last<CameraDetailViewModel>().ParameterValues["VideoInputId"]);

				// rows past the last card are left out of the polling
				cards.VisibleRows = new[] { 2, 3 };
				Assert.Equal(new[] { cards.Cameras[2].Camera1 }, app.Resolve<IDataPollingService>().CurrentCameras);
			}
		}

		[Fact]
		public void TheSitesGridOpensTheCameraListWithTheCameraSelected()
		{
			using (var app = new CoreApp(isTablet: true))
			{
				var grid = app.Views.Show<SitesGridViewModel>();
				Wait.Until(() => grid.Cameras.Count == 6);
				// Rows are given out of order, but the polled cameras come back as 2001 then 2002,
				// so they follow row order, not the order passed.
				grid.VisibleRows = new[] { 1, 0 };
				Assert.Equal(new[] { "2001", "2002" }, app.Resolve<IDataPollingService>().CurrentCameras.Select(c => c.VideoInputId));

				// Opening the second pair goes to the camera list. Once loaded, the list
				// preselects that camera's index and navigates on to its detail.
				grid.SiteCameraPairShowDetailCommand.Execute(grid.Cameras[1]);
				var list = app.Views.Load<CameraListViewModel>(app.Views.Last<CameraListViewModel>());
				Wait.Until(() => list.AvailableCameras.Count == 3);
				Assert.Equal(1, list.InitiallySelectedIndex);
				Assert.Equal("2002", app.Views.Last<CameraDetailViewModel>().ParameterValues["VideoInputId"]);
			}
		}

		[Fact]
		public void ArmingASiteFromTheCameraListOrSwitchingBackWhenRefused()
		{
			using (var app = new CoreApp())
			{
				LoadSitesAndCameras(app);
				// RefreshUser loads the ManualArmingAllowed right that IsArmingAllowed depends on.
				Calls.Result<User>((ok, failed) => app.Resolve<IUserDataService>().RefreshUser(ok, failed));
				var warehouse = app.Views.Show<CameraListViewModel>(new { siteId = "1001" });
				Assert.True(warehouse.IsArmingAllowed);
				// Setting IsArmed sends the change to the server in the background, and the help
				// text switches to the armed key.
				warehouse.IsArmed = true;
				Wait.Until(() => app.Server.Store.FindSite("1001").Armed);
				Assert.Equal("site_detail_site_armed", warehouse.SiteArmingHelpText);

				var depot = app.Views.Show<CameraListViewModel>(new { siteId = "1003" });
				// The server refuses to disarm 1003, so after the error alert the view model
				// switches IsArmed back to true.
				depot.IsArmed = false;
				Wait.Until(() => app.Alerts.Last == "common_error: site_detail_site_arming_failed");
				Wait.Until(() => depot.IsArmed);
				// For site 1002 arming is refused for the same user, so IsArmingAllowed depends on
				// the site as well as the user's right.
				Assert.False(app.Views.Show<CameraListViewModel>(new { siteId = "1002" }).IsArmingAllowed);

				warehouse.DetailCommand.Execute(warehouse.AvailableCameras[0]);
				Assert.Equal("2001", app.Views.Last<CameraDetailViewModel>().ParameterValues["VideoInputId"]);

				// the user's rights as the server has them now
				app.Server.Store.FindUser("demo").ManualArmingAllowed = false;
				// After the server withdraws the right and the user is refreshed, a newly shown
				// list for 1001 refuses arming.
				Calls.Result<User>((ok, failed) => app.Resolve<IUserDataService>().RefreshUser(ok, failed));
				Assert.False(app.Views.Show<CameraListViewModel>(new { siteId = "1001" }).IsArmingAllowed);
			}
		}

		[Fact]
		public void TheCameraDetailShowsTheLiveImageAndSavesAScreenshot()
		{
			using (var app = new CoreApp())
			{
				LoadSitesAndCameras(app);
				// Detail parameters are SiteId and VideoInputId with capitals, unlike the camera
				// list's siteId.
				var detail = app.Views.Show<CameraDetailViewModel>(new { SiteId = "1001", VideoInputId = "2001" });
				Assert.True(detail.DisconnectedIndicatorHidden);
				// The screenshot button is enabled once a live image has arrived, and by then the
				// loading indicator is hidden.
				Wait.Until(() => detail.ScreenshotButtonEnabled);
				Assert.True(detail.LoadingIndicatorHidden);

				detail.ScreenshotCommand.Execute();
				Wait.Until(() => app.Alerts.Last == "common_success: camera_roll_save_success");
				// The screenshot is saved in the gallery folder, named after the camera's
				// VideoInputId.
				Assert.True(File.Exists(Path.Combine(app.GalleryFolder, "2001.jpg")));

				// With 3 MB free the save is refused with the disk-space alert before the command
				// returns, so no wait is needed.
				app.FreeDiskSpaceInMegabytes = 3;
				detail.ScreenshotCommand.Execute();
				Assert.Equal("common_error: camera_roll_save_disk_space_insufficient", app.Alerts.Last);

				// Camera 2003 is disconnected: its indicator shows and screenshots stay disabled.
				var disconnected = app.Views.Show<CameraDetailViewModel>(new { SiteId = "1001", VideoInputId = "2003" });
				Assert.False(disconnected.DisconnectedIndicatorHidden);
				Assert.False(disconnected.ScreenshotButtonEnabled);
			}
		}

		[Fact]
		public void TheFullscreenCameraPagesThroughTheSiteAndSavesTheImage()
		{
			using (var app = new CoreApp())
			{
				LoadSitesAndCameras(app);
				var fullscreen = app.Views.Show<CameraDetailFullscreenViewModel>(new { SiteId = "1001", VideoInputId = "2001" });
				// The view opens on page 0, the site's first camera, with the camera as title and
				// the site as subtitle, and without a left arrow on the first page.
				Assert.Equal(new object[] { 0, "Gate", "Warehouse North", true }, new object[] { fullscreen.CurrentPage, fullscreen.Title, fullscreen.Subtitle, fullscreen.NavigationButtonLeftHidden });
				Wait.Until(() => fullscreen.ScreenshotButtonEnabled);

				fullscreen.SaveCurrentImageToCameraCommand.Execute();
				Wait.Until(() => File.Exists(Path.Combine(app.GalleryFolder, "2001.jpg")));
				// Paging forward reaches the second camera and shows the left arrow.
				// PageChangedCommand then jumps to page 2, the disconnected last camera, where the
				// right arrow hides.
				fullscreen.NavigationCommandNextPage.Execute();
				Assert.Equal("Loading Dock", fullscreen.Title);
				Assert.False(fullscreen.NavigationButtonLeftHidden);
				fullscreen.PageChangedCommand.Execute(2);
				Assert.False(fullscreen.DisconnectedIndicatorHidden);
				Assert.True(fullscreen.NavigationButtonRightHidden);

				fullscreen.ToggleOverlayCommand.Execute();
				Assert.True(fullscreen.OverlayHidden);
				// After zooming to 2, the quality service prefers Excellent.
				fullscreen.CurrentZoom = 2;
				Assert.Equal(Quality.Excellent, app.Resolve<IQualityService>().GetPreferedQuality(false));
				fullscreen.CloseCommand.Execute();
				Assert.Contains(fullscreen, app.Views.Closed);

				// a camera that the site does not have: no title, no arrows, and the cameras' refresh finds none either
				var lost = app.Views.Show<CameraDetailFullscreenViewModel>(new { SiteId = "1001", VideoInputId = "2009" });
				Assert.Equal(new object[] { null, true, true }, new object[] { lost.Title, lost.NavigationButtonLeftHidden, lost.NavigationButtonRightHidden });
				var warehouse = app.Resolve<ISiteDataService>().GetSite("1001");
				// Publishing a camera refresh makes the view model look for its camera again.
				// Camera 2009 is still absent, so CurrentCamera stays null.
				app.Resolve<Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger>().Publish(new CameraDataRefreshedMessage(this, warehouse, app.Resolve<ICameraDataService>().GetCamerasForSite(warehouse)));
				Assert.Null(lost.CurrentCamera);
			}
		}

		[Fact]
		public void TheMapStoresDraggedSitesAndOpensTheCameraList()
		{
			using (var app = new CoreApp())
			{
				var map = app.Views.Show<SitesMapViewModel>();
				// Two of the three sites have coordinates and go on the map; 1002 has none.
				Wait.Until(() => map.SitesWithLocation.Count == 2);
				Assert.Equal("1002", map.SitesWithoutLocation.Single().SiteId);
				// The locate button appears because a site without a location exists.
				Wait.Until(() => !map.LocateSiteButtonHidden);

				// Dragging a pin stores the new coordinates on the server in the background.
				map.SiteLocationDidChange("1003", 47.5f, 11.25f);
				Wait.Until(() => app.Server.Store.FindSite("1003").Latitude == 47.5f);
				// On a phone the popover opens the camera list for the tapped site. On a tablet it
				// opens the site detail instead, as the next test shows.
				map.ShowPopover(map.SitesWithLocation.First(s => s.SiteId == "1001"), 0, 0, 0, 0);
				Assert.Equal("1001", app.Views.Last<CameraListViewModel>().ParameterValues["siteId"]);
			}
		}

		[Fact]
		public void TheMapOpensTheSiteDetailGridOnATablet()
		{
			using (var app = new CoreApp(isTablet: true))
			{
				LoadSitesAndCameras(app);
				var map = app.Views.Show<SitesMapViewModel>();
				// On a tablet the popover navigates to SiteDetailViewModel, whose camera pairs
				// open the fullscreen view instead of the plain detail.
				map.ShowPopover(app.Resolve<ISiteDataService>().GetSite("1001"), 10, 20, 30, 40);
				var detail = app.Views.Load<SiteDetailViewModel>(app.Views.Last<SiteDetailViewModel>());
				Assert.Equal("Warehouse North", detail.Title);
				Wait.Until(() => detail.Cameras.Count == 3);
				detail.SiteCameraPairShowDetailCommand.Execute(detail.Cameras[1]);
				Assert.Equal("2002", app.Views.Last<CameraDetailFullscreenViewModel>().ParameterValues["VideoInputId"]);
			}
		}

		[Fact]
		public void ASiteWithoutLocationIsPlacedAtTheMapCentre()
		{
			using (var app = new CoreApp())
			{
				var map = app.Views.Show<SitesMapViewModel>();
				Wait.Until(() => map.SitesWithoutLocation.Count == 1);
				// The map centre is reported first, because the site chosen next is placed at the
				// last reported centre.
				map.MapCenterDidChange(51.25f, 7.5f);
				map.LocateSiteCommand.Execute(0f);

				var locate = app.Views.Load<LocateSiteViewModel>(app.Views.Last<LocateSiteViewModel>());
				var office = locate.SitesWithoutLocation.Single();
				// Selecting the site stores the centre as its location and closes the locate view,
				// after which the map shows all three sites.
				locate.SiteSelectedCommand.Execute(office);
				Wait.Until(() => map.SitesWithLocation.Count == 3);
				Assert.Equal(51.25f, app.Server.Store.FindSite("1002").Latitude);
				Assert.Equal(7.5f, app.Server.Store.FindSite("1002").Longitude);
				Assert.Contains(locate, app.Views.Closed);
			}
		}

		[Fact]
		public void AnEventShowsItsSnapshotPlaysItsClipAndSavesBoth()
		{
			using (var app = new CoreApp())
			{
				LoadSitesAndCameras(app);
				var list = app.Views.Show<EventListViewModel>();
				Wait.Until(() => list.Groups.Count == 3);
				Assert.Equal("2026-12-09", list.Groups[0].Title);
				// Selecting the first event opens its detail and marks it read, which takes the
				// unread count from 3 to 2.
				list.EventSelectedCommand.Execute(list.Groups[0][0]);
				Assert.Equal(2, app.Resolve<IEventDataService>().UnreadEventsCount);

				var detail = app.Views.Load<EventDetailViewModel>(app.Views.Last<EventDetailViewModel>());
				Assert.Equal("3001", detail.Item.AlarmId);
				// The detail loads the snapshot and the event's camera in the background. The
				// event has a clip, so the video indicator shows.
				Wait.Until(() => detail.ScreenshotImage != null && detail.Camera != null);
				Assert.False(detail.VideoIndicatorHidden);

				detail.PlayVideoCommand.Execute();
				var clip = app.Views.Load<VideoClipViewModel>(app.Views.Last<VideoClipViewModel>());
				// The clip is downloaded to a local file, and its file URI is handed to the clip
				// view.
				Wait.Until(() => clip.VideoUrl != null);
				Assert.Equal(app.Server.Store.PlaceholderMp4, File.ReadAllBytes(new Uri(clip.VideoUrl).LocalPath));

				// Saving from an event stores both the snapshot and the clip, so the gallery holds
				// two files.
				detail.ScreenshotCommand.Execute();
				Wait.Until(() => app.Alerts.Last == "common_success: camera_roll_imageandvideo_save_success");
				Assert.Equal(2, Directory.GetFiles(app.GalleryFolder).Length);

				// a snapshot that the server has only later is loaded when the events are refreshed
				var tampering = app.Server.Store.Alarms.Single(a => a.AlarmId == "3003");
				// Counting EventRefreshedMessage makes sure the refresh without a snapshot has
				// been handled before the detail for 3003 opens.
				var refreshes = 0;
				app.Resolve<Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger>().Subscribe<EventRefreshedMessage>(message => refreshes++);
				tampering.HasSnapshot = false;
				Calls.Result<System.Collections.Generic.IList<EventItem>>((ok, failed) => app.Resolve<IEventDataService>().RefreshEvents(ok, failed));
				Wait.Until(() => refreshes == 1);
				var later = app.Views.Show<EventDetailViewModel>(new { alarmId = "3003" });
				// With the snapshot back on the server, the second refresh lets the open detail
				// load it.
				tampering.HasSnapshot = true;
				Calls.Result<System.Collections.Generic.IList<EventItem>>((ok, failed) => app.Resolve<IEventDataService>().RefreshEvents(ok, failed));
				Wait.Until(() => later.ScreenshotImage != null);
			}
		}

		[Fact]
		public void APushAlarmOffersToShowItsEventAndTheListOpensIt()
		{
			using (var app = new CoreApp())
			{
				LoadSitesAndCameras(app);
				var push = app.Resolve<IPlatformPushService>();
				// The deep link is set before the alert, so the alert offers show and cancel
				// buttons. The later alert comes with no pending link and has no buttons.
				push.SetDeepLinkInformationWithAlarmId("3002");
				push.ShowIncomingAlert("Motion at Depot South");
				Assert.Equal("event_alert_title: Motion at Depot South [common_show/common_cancel]", app.Alerts.Last);
				// Confirming navigates to the event list with the tab-change presentation flag
				// set.
				app.Alerts.Confirm();

				var request = app.Views.Last<EventListViewModel>();
				Assert.Equal("True", request.PresentationValues["ChangeTabPresentationKey"]);
				var list = app.Views.Load<EventListViewModel>(request);
				Wait.Until(() => app.Views.Last<EventDetailViewModel>() != null);
				Assert.Equal("3002", app.Views.Last<EventDetailViewModel>().ParameterValues["alarmId"]);
				// Alarm 3002 sits in section 1, row 0 of the grouped list, and the list opens its
				// detail by itself.
				Assert.Equal(new[] { 1, 0 }, new[] { list.AlarmToOpenSection, list.AlarmToOpenRow });

				push.ShowIncomingAlert("Motion again");
				Assert.Equal("event_alert_title: Motion again", app.Alerts.Last);
			}
		}

		[Fact]
		public void TheAccountChangesThePasswordAndLogsOut()
		{
			using (var app = new CoreApp())
			{
				LoadSitesAndCameras(app);
				// A push setting is stored first, so logout has one to disable.
				Calls.Done((ok, failed) => app.Resolve<IPushSettingsService>().StoreAndDoUpdatePushToken("token-1", true, ok, failed));
				var account = app.Views.Show<AccountDetailViewModel>();
				account.Password = "secret99";
				account.ChangePasswordCommand.Execute();
				// Password checks come in order: missing confirmation, then mismatch, then the
				// password service's validation, whose rule message is shown verbatim after
				// common_error.
				Assert.Equal("common_error: account_change_password_empty", app.Alerts.Last);
				account.PasswordValidation = "secret98";
				account.ChangePasswordCommand.Execute();
				Assert.Equal("common_error: account_change_password_mismatch", app.Alerts.Last);
				account.Password = account.PasswordValidation = "nodigits";
				account.ChangePasswordCommand.Execute();
				Wait.Until(() => app.Alerts.Last == "common_error: The password must contain at least one digit.");
				account.Password = account.PasswordValidation = "secret99";
				account.ChangePasswordCommand.Execute();
				Wait.Until(() => app.Alerts.Last == "common_success: account_change_password_success");
				Assert.Equal("secret99", app.Server.Store.FindUser("demo").Password);

				// Logout disables push on the server, clears the saved password, deletes the
				// cached sites file and shows the login view.
				account.LogoutCommand.Execute();
				Wait.Until(() => app.Views.Last<LoginViewModel>() != null);
				Assert.False(app.Server.Store.NotificationSettings.Values.Single().Enabled);
				Assert.Equal(string.Empty, app.Resolve<ILoginDataService>().Password);
				Assert.False(File.Exists(app.Resolve<IMvxFileStore>().NativePath("sites.json")));
			}
		}

		[Fact]
		public void TheInfoListSwitchesViewModesAndShowsTheTexts()
		{
			using (var app = new CoreApp())
			{
				var info = app.Views.Show<InfoListViewModel>();
				// Three view-mode items come first, followed by account, imprint and licenses.
				Assert.Equal(new[] { "site_segment_preview", "site_segment_map", "event_title", "info_item_account", "info_item_imprint", "info_item_licenses" }, info.Items.Select(i => i.Title));
				info.ItemSelectedCommand.Execute(info.Items[1]);
				Assert.NotNull(app.Views.Last<SitesMapViewModel>());
				// Choosing the map item navigates to the map and marks only that mode as selected.
				// SetTabSelected then moves the mark to events.
				Assert.Equal(new[] { false, true, false }, info.Items.Take(3).Select(i => i.IsSelected));
				info.SetTabSelected(SitesViewModel.SitesViewMode.Events);
				Assert.True(info.Items[2].IsSelected);

				info.ItemSelectedCommand.Execute(info.Items[4]);
				var imprint = app.Views.Load<ImprintViewModel>(app.Views.Last<ImprintViewModel>());
				// The imprint HTML loads in the background.
				Wait.Until(() => imprint.HtmlString != null);
				Assert.Contains("<h1>Imprint</h1>", imprint.HtmlString);
				// When shown as a root that needs a back action, the list keeps only the imprint
				// and licenses items.
				Assert.Equal(new[] { "info_item_imprint", "info_item_licenses" }, app.Views.Show<InfoListViewModel>(new { asRootRequiringBackAction = true }).Items.Select(i => i.Title));
			}
		}
	}
}
