/*
 * Exercises each core service resolved from a CoreApp against app.Server, and checks both the
 * results the callbacks deliver and what the server's Store recorded or now holds. Every test
 * builds a fresh CoreApp in a using block, so server and local state do not carry over between
 * tests. Callback-style service methods are driven through Calls.Result, Calls.Failure and
 * Calls.Done, which pass in ok and failed delegates and give the delivered value or exception back
 * as a return value. Background work such as image polling is awaited with Wait.Until. The last
 * two tests use the shared helpers and CameraSchedulingService directly, without an app.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Cirrious.MvvmCross.Plugins.File;
using MelleRio.Core;
using Xunit;

namespace MelleRio.Tests.Core
{
	/// <summary>The core's services as App registers them, against the server stand-in over HTTPS.</summary>
	public class ServicesTests
	{
		[Fact]
		public void LoginProcessChecksTheProtocolAndFetchesTheUser()
		{
			using (var app = new CoreApp())
			{
				// DoLoginProcess reports whether the protocol check flagged the app version as
				// deprecated. By the time it returns, the user it fetched is already in local
				// storage, which is what the next assertion reads.
				var deprecated = Calls.Result<bool>((ok, failed) => app.Resolve<ILoginProcessService>().DoLoginProcess(ok, failed));
				Assert.False(deprecated);
				Assert.True(app.Resolve<ILocalStorageService>().GetUser().ManualArmingAllowed);
				// The status filter proves that the protocol check succeeded, not just that it was
				// attempted, and the query check proves the client identifier was sent with it.
				Assert.Contains(app.Server.Store.Requests, r => r.Path == "/rest/protocol_support" && r.Query.Contains("client=AndroidV1.0") && r.StatusCode == 200);
			}
		}

		[Fact]
		public void LoginFailsWithAWrongPasswordAnUnknownServerAndAnUnsupportedVersion()
		{
			using (var app = new CoreApp())
			{
				// The same login service is reused throughout, and each app.LogIn only changes the
				// server and credentials it reads, so every step below maps one changed input to
				// one exception type.
				var login = app.Resolve<ILoginService>();
				app.LogIn("127.0.0.1", "demo", "wrong");
				// DoLogin's success callback takes an argument, so it is wrapped in the
				// parameterless ok that Calls.Failure is given. A wrong password surfaces as
				// UnauthorizedAccessException.
				Assert.IsType<UnauthorizedAccessException>(Calls.Failure((ok, failed) => login.DoLogin(_ => ok(), failed)));
				app.LogIn("no-such-server.invalid", "demo", "demo1234");
				// A host that cannot be resolved fails with ServerUnavailableException.
				Assert.IsType<ServerUnavailableException>(Calls.Failure((ok, failed) => login.DoLogin(_ => ok(), failed)));
				// this machine under a name that the server's certificate was not issued for
				app.LogIn("crashreports.example", "demo", "demo1234");
				// A certificate name mismatch is reported with the same exception type as an
				// unreachable host, so callers cannot tell the two apart by type.
				Assert.IsType<ServerUnavailableException>(Calls.Failure((ok, failed) => login.DoLogin(_ => ok(), failed)));
				app.LogIn("127.0.0.1", "demo", "demo1234");
				// Version 0.9 is refused outright, while 0.95 below passes with a true result; the
				// login view model test treats that same version as deprecated.
				app.VersionName = "0.9";
				Assert.IsType<UnsupportedAppVersionException>(Calls.Failure((ok, failed) => login.DoLogin(_ => ok(), failed)));
				app.VersionName = "0.95";
				Assert.True(Calls.Result<bool>((ok, failed) => login.DoLogin(ok, failed)));
			}
		}

		[Fact]
		public void SitesAndCamerasAreRefreshedStoredAndReadBack()
		{
			using (var app = new CoreApp())
			{
				var sites = app.Resolve<ISiteDataService>();
				var cameras = app.Resolve<ICameraDataService>();
				// RefreshSites delivers the sites in server order. RefreshCamerasForSite takes a
				// Site object, so the warehouse is looked up first.
				var refreshed = Calls.Result<System.Collections.Generic.IList<Site>>((ok, failed) => sites.RefreshSites(ok, failed));
				Assert.Equal(new[] { "1001", "1002", "1003" }, refreshed.Select(s => s.SiteId));
				var warehouse = sites.GetSite("1001");
				Calls.Result<System.Collections.Generic.IList<Camera>>((ok, failed) => cameras.RefreshCamerasForSite(warehouse, ok, failed));

				// After Reset the reads below must still see the refreshed data, which shows it
				// was stored and not only returned by the refresh calls.
				sites.Reset();
				cameras.Reset();
				Assert.Equal("Warehouse North", sites.GetSite("1001").Name);
				Assert.Equal(Site.ArmingType.MANUALLY_ARMED, sites.GetSite("1001").SiteArmingType);
				var stored = cameras.GetCamerasForSite(sites.GetSite("1001"));
				Assert.Equal(new[] { "Gate", "Loading Dock", "Back Yard" }, stored.Select(c => c.Name));
				// The third camera is not connected, and its State follows as Disconnected.
				Assert.False(stored[2].Connected);
				Assert.Equal(Camera.CameraState.Disconnected, stored[2].State);
				// Site 1002 had no camera refresh and reads back as an empty list, not null.
				Assert.Empty(cameras.GetCamerasForSite(sites.GetSite("1002")));
			}
		}

		[Fact]
		public void TheUpdateServiceFetchesImagesOfConnectedCamerasOnly()
		{
			using (var app = new CoreApp())
			{
				var updates = app.Resolve<ICameraImageUpdateService>();
				// Only VideoInputId and Connected are set. The update service works from these
				// fields without the cameras being loaded through the data service.
				var gate = new Camera { VideoInputId = "2001", Name = "Gate", Connected = true };
				var backYard = new Camera { VideoInputId = "2003", Name = "Back Yard", Connected = false };
				Image image = null;
				Exception failure = null;
				// The disconnected camera is listed first, so the failure callback fires during
				// the run.
				updates.Cameras = new[] { backYard, gate };
				// The failure handler keeps only the first exception, so a later error cannot
				// replace the CameraNotConnectedException checked below. The success handler keeps
				// the latest image.
				updates.StartImageUpdate((camera, loaded) => image = loaded, (camera, exception) => failure = failure ?? exception);
				// Updates run in the background, so the test waits for a first image and stops the
				// updates before asserting.
				Wait.Until(() => image != null);
				updates.StopImageUpdate();

				Assert.IsType<CameraNotConnectedException>(failure);
				// FileUrl is a local file path holding exactly the bytes the server served.
				Assert.Equal(app.Server.Store.PlaceholderJpeg, File.ReadAllBytes(image.FileUrl));
				// RequestLastImage gives the last image kept for a camera, and null for a camera
				// that never loaded one.
				Assert.Equal(image, updates.RequestLastImage(gate));
				Assert.Null(updates.RequestLastImage(backYard));
			}
		}

		[Fact]
		public void ArmingIsStoredOnTheServerOrRefused()
		{
			using (var app = new CoreApp())
			{
				var arming = app.Resolve<ISiteArmingService>();
				// The server's Store holding the new flag shows the arming change is stored
				// remotely.
				Calls.Done((ok, failed) => arming.SetSiteArmed("1001", true, ok, failed));
				Assert.True(app.Server.Store.FindSite("1001").Armed);

				// The server refuses to disarm 1003. The failure is a WebException whose HTTP
				// response carries 409 Conflict, and the server's armed flag stays unchanged.
				var refused = Calls.Failure((ok, failed) => arming.SetSiteArmed("1003", false, ok, failed));
				Assert.Equal(HttpStatusCode.Conflict, ((HttpWebResponse)((WebException)refused).Response).StatusCode);
				Assert.True(app.Server.Store.FindSite("1003").Armed);
			}
		}

		[Fact]
		public void ASiteLocationIsStoredOnTheServer()
		{
			using (var app = new CoreApp())
			{
				// Both coordinates are exactly representable as floats, so the Equal checks below
				// compare exact values.
				var site = new Site { SiteId = "1002", Latitude = 50.5f, Longitude = 8.25f };
				Calls.Done((ok, failed) => app.Resolve<ISiteLocationService>().UpdateLocationForSite(site, ok, failed));
				Assert.Equal(50.5f, app.Server.Store.FindSite("1002").Latitude);
				Assert.Equal(8.25f, app.Server.Store.FindSite("1002").Longitude);
			}
		}

		[Fact]
		public void EventsAreLoadedAndCountedUntilRead()
		{
			using (var app = new CoreApp())
			{
				var events = app.Resolve<IEventDataService>();
				// RefreshEvents fills the service's Events, which the assertions read instead of
				// the returned list.
				Calls.Result<System.Collections.Generic.IList<EventItem>>((ok, failed) => events.RefreshEvents(ok, failed));
				Assert.Equal(new[] { "3001", "3002", "3003" }, events.Events.Select(e => e.AlarmId));
				// All three events start unread.
				Assert.Equal(3, events.UnreadEventsCount);
				// ClipUrl ends with the alarm's own clip path, while event 3003 has no clip and
				// gets null or empty.
				Assert.EndsWith("/rest/v8/alarms/3001/clip.mp4", events.GetEvent("3001").ClipUrl);
				Assert.True(string.IsNullOrEmpty(events.GetEvent("3003").ClipUrl));

				events.MarkEventAsRead(events.GetEvent("3002"));
				Assert.Equal(2, events.UnreadEventsCount);
				// Read state survives Reset, so the count stays at 2 after one of the three events
				// was marked read.
				events.Reset();
				Assert.Equal(2, events.UnreadEventsCount);
				events.MarkAllEventsAsRead();
				Assert.Equal(0, events.UnreadEventsCount);
			}
		}

		[Fact]
		public void APasswordIsValidatedThenChanged()
		{
			using (var app = new CoreApp())
			{
				var passwords = app.Resolve<IUserPasswordService>();
				// The rejected password yields a PasswordValidationException listing two failed
				// rules, and the server keeps the old password.
				var invalid = (PasswordValidationException)Calls.Failure((ok, failed) => passwords.ValidateAndChangeUserPassword("short", ok, failed));
				Assert.Equal(2, invalid.ValidationResults.Count);
				Assert.Equal("demo1234", app.Server.Store.FindUser("demo").Password);

				// A valid password replaces the one the server holds for the demo user.
				Calls.Done((ok, failed) => passwords.ValidateAndChangeUserPassword("secret99", ok, failed));
				Assert.Equal("secret99", app.Server.Store.FindUser("demo").Password);
			}
		}

		[Fact]
		public void TheProviderIsFetched()
		{
			using (var app = new CoreApp())
			{
				var provider = Calls.Result<Provider>((ok, failed) => app.Resolve<IProviderService>().GetProvider(ok, failed));
				Assert.Equal(app.Server.Store.Provider.Name, provider.Name);
			}
		}

		[Fact]
		public void PushSettingsAreStoredAndDisabled()
		{
			using (var app = new CoreApp())
			{
				var push = app.Resolve<IPushSettingsService>();
				var device = app.Resolve<IDeviceInfoService>();
				// The server keys the setting by the device info service's UniqueDeviceId and
				// stores the token, the enabled flag and the device name with it.
				Calls.Done((ok, failed) => push.StoreAndDoUpdatePushToken("token-1", true, ok, failed));
				var setting = app.Server.Store.NotificationSettings[device.UniqueDeviceId];
				Assert.Equal(new object[] { "token-1", true, "Test phone" }, new object[] { setting.DeviceToken, setting.Enabled, setting.DeviceName });

				// Disabling clears only the enabled flag, and the token stays on the server.
				Calls.Done((ok, failed) => push.DisablePushNotifications(ok, failed));
				Assert.False(app.Server.Store.NotificationSettings[device.UniqueDeviceId].Enabled);
				Assert.Equal("token-1", app.Server.Store.NotificationSettings[device.UniqueDeviceId].DeviceToken);
			}
		}

		[Fact]
		public void SnapshotAndClipAreDownloadedIntoFiles()
		{
			using (var app = new CoreApp())
			{
				var events = app.Resolve<IEventDataService>();
				Calls.Result<System.Collections.Generic.IList<EventItem>>((ok, failed) => events.RefreshEvents(ok, failed));
				var alarm = events.GetEvent("3001");
				var downloads = app.Resolve<IDownloadService>();

				// The snapshot is saved under the alarm id. Both downloads hand back the file
				// object and its url, and only the object is passed on to ok.
				var image = Calls.Result<Image>((ok, failed) => downloads.LoadImageFileFromUrl(new Uri(alarm.SnapshotUrl), alarm.AlarmId, (loaded, url) => ok(loaded), failed));
				// Video.FileUrl is a Uri, so its LocalPath is read below, whereas Image.FileUrl is
				// used as a plain path string.
				var video = Calls.Result<Video>((ok, failed) => downloads.LoadVideoFileFromUrl(new Uri(alarm.ClipUrl), "video", true, (loaded, url) => ok(loaded), failed));
				Assert.Equal(app.Server.Store.PlaceholderJpeg, File.ReadAllBytes(image.FileUrl));
				Assert.Equal(app.Server.Store.PlaceholderMp4, File.ReadAllBytes(video.FileUrl.LocalPath));
				// Images are written under the file store's temp folder.
				Assert.StartsWith(app.Resolve<IMvxFileStore>().NativePath("temp"), image.FileUrl);

				// without the cache the clip is downloaded again
				Calls.Result<Video>((ok, failed) => downloads.LoadVideoFileFromUrl(new Uri(alarm.ClipUrl), "video", false, (loaded, url) => ok(loaded), failed));
				// The first clip download, with the cache flag true, and the second, with it
				// false, each reach the server, giving 2 successful requests.
				Assert.Equal(2, app.Server.Store.Requests.Count(r => r.Path.EndsWith("/alarms/3001/clip.mp4") && r.StatusCode == 200));
			}
		}

		[Fact]
		public void TheSharedHelpersHashAndReadCertificatesOnce()
		{
			// The expected value is the lowercase hex SHA-1 digest of "abc".
			Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", new QuasaDex.Shared.Security.CryptographyService().GenerateSHA1Hash("abc"));
			var certificates = new QuasaDex.Shared.Security.CertificateDataService();
			var data = File.ReadAllBytes(Path.Combine(Paths.Root, "MelleRio.UI.Droid/Assets/sitemonitor_ca.crt"));
			// The first call parses the bytes and keeps the certificate under the key "ca". The
			// second call passes only the key and must return the same instance, so the file is
			// read once.
			var certificate = certificates.CertificateFromCertFile("ca", data);
			Assert.Contains("Site Monitor Test CA", certificate.Subject);
			Assert.Same(certificate, certificates.CertificateFromCertFile("ca"));
		}

		[Fact]
		public void ThePollingGoesRoundTheCamerasAndKeepsItsPlaceWhenTheListChanges()
		{
			var scheduling = new CameraSchedulingService();
			Camera a = new Camera { VideoInputId = "a" }, b = new Camera { VideoInputId = "b" }, c = new Camera { VideoInputId = "c" };
			// With no cameras set, GetNextCamera returns null.
			Assert.Null(scheduling.GetNextCamera());
			scheduling.Cameras = new[] { a, b, c };
			// Four calls over three cameras wrap round to the first.
			Assert.Equal(new[] { a, b, c, a }, new[] { scheduling.GetNextCamera(), scheduling.GetNextCamera(), scheduling.GetNextCamera(), scheduling.GetNextCamera() });
			// The last camera handed out was a, so b comes next. The new list holds b as a
			// different object with the same VideoInputId, and it is still returned, so the place
			// is kept by id.
			scheduling.Cameras = new[] { c, new Camera { VideoInputId = "b" } };
			Assert.Equal("b", scheduling.GetNextCamera().VideoInputId);
			scheduling.Cameras = new[] { c };
			// With only c left, c is returned.
			Assert.Equal(c, scheduling.GetNextCamera());
		}
	}
}
