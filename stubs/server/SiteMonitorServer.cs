// Part of the stand-in for the site-monitor server: Kestrel on one address, the REST API the
// app's RestHelperService builds (HTTPS, Basic authentication) and the crash-report mailer (HTTP).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SiteMonitor.Server
{
	public sealed class SiteMonitorServer : IDisposable
	{
		private const string Realm = "SiteMonitor";

		private static readonly JsonSerializerOptions OutJson = new JsonSerializerOptions
		{
			PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
			DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		};

		private WebApplication _app;

		public ServerOptions Options { get; }
		public Store Store { get; }

		/// <summary>"https://127.0.0.1" (with the port when it is not 443).</summary>
		public string BaseUrl
		{
			get { return "https://" + Options.Address + (Options.HttpsPort == 443 ? "" : ":" + Options.HttpsPort); }
		}

		private SiteMonitorServer(ServerOptions options, Store store)
		{
			Options = options;
			Store = store;
		}

		/// <summary>Loads the seed, media and certificate and listens until <see cref="Stop"/>.</summary>
		public static SiteMonitorServer Start(ServerOptions options = null)
		{
			options = options ?? new ServerOptions();
			var store = Store.Load(options.SeedPath);
			store.PlaceholderJpeg = File.ReadAllBytes(options.PlaceholderJpegPath);
			store.PlaceholderMp4 = File.ReadAllBytes(options.PlaceholderMp4Path);
			var server = new SiteMonitorServer(options, store);
			server.Listen(LoadCertificate(options.CertificatePath, options.CertificateKeyPath));
			return server;
		}

		public static X509Certificate2 LoadCertificate(string certificatePath, string keyPath)
		{
			using (var pem = X509Certificate2.CreateFromPemFile(certificatePath, keyPath))
			{
				// A PEM key is ephemeral; SslStream on Linux wants it imported from PKCS#12.
				return X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pkcs12), null);
			}
		}

		private void Listen(X509Certificate2 certificate)
		{
			var address = IPAddress.Parse(Options.Address);
			var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
			{
				Args = new string[0],
				ContentRootPath = AppContext.BaseDirectory,
			});
			builder.Logging.ClearProviders();
			builder.Services.AddSingleton<IHostLifetime, PlainLifetime>();
			builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(5));
			builder.WebHost.ConfigureKestrel(kestrel =>
			{
				kestrel.AddServerHeader = false;
				kestrel.Listen(address, Options.HttpsPort, listen => listen.UseHttps(certificate));
				kestrel.Listen(address, Options.HttpPort);
			});
			var app = builder.Build();
			app.Run(HandleAsync);
			try
			{
				app.StartAsync().GetAwaiter().GetResult();
			}
			catch
			{
				app.DisposeAsync().AsTask().GetAwaiter().GetResult();
				throw;
			}
			_app = app;
		}

		public void Stop()
		{
			var app = Interlocked.Exchange(ref _app, null);
			if (app == null)
				return;
			app.StopAsync().GetAwaiter().GetResult();
			app.DisposeAsync().AsTask().GetAwaiter().GetResult();
		}

		public void Dispose()
		{
			Stop();
		}

		private void Log(string line)
		{
			var log = Options.Log;
			if (log != null)
				log(line);
		}

		#region Requests

		private async Task HandleAsync(HttpContext context)
		{
			var request = context.Request;
			string body;
			using (var reader = new StreamReader(request.Body, Encoding.UTF8))
				body = await reader.ReadToEndAsync();

			var entry = new RequestLogEntry
			{
				Time = DateTime.Now,
				Method = request.Method,
				Path = request.Path.Value,
				Query = request.QueryString.Value ?? string.Empty,
				Body = body,
			};
			Reply reply;
			try
			{
				lock (Store.SyncRoot)
					reply = request.IsHttps ? Rest(request, body, entry) : Mailer(request, body);
			}
			catch (Exception e)
			{
				Log("error: " + e);
				reply = Reply.Text(500, "Internal error");
			}
			entry.StatusCode = reply.Status;
			lock (Store.SyncRoot)
				Store.Requests.Add(entry);
			Log(entry.ToString());

			var response = context.Response;
			response.StatusCode = reply.Status;
			if (reply.Challenge)
				response.Headers["WWW-Authenticate"] = "Basic realm=\"" + Realm + "\"";
			if (reply.ContentType != null)
				response.ContentType = reply.ContentType;
			response.ContentLength = reply.Content.Length;
			if (reply.Content.Length > 0)
				await response.Body.WriteAsync(reply.Content, 0, reply.Content.Length);
		}

		private UserAccount Authenticate(HttpRequest request)
		{
			string header = request.Headers["Authorization"];
			if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
				return null;
			string decoded;
			try
			{
				decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
			}
			catch (FormatException)
			{
				return null;
			}
			var colon = decoded.IndexOf(':');
			return colon < 0 ? null : Store.Authenticate(decoded.Substring(0, colon), decoded.Substring(colon + 1));
		}

		private Reply Rest(HttpRequest request, string body, RequestLogEntry entry)
		{
			var user = Authenticate(request);
			if (user == null)
				return Reply.Unauthorized();
			entry.Username = user.Username;

			var path = request.Path.Value ?? string.Empty;
			var method = request.Method;
			if (path == "/rest/protocol_support")
				return method != "GET" ? Reply.MethodNotAllowed()
					: Reply.Text(200, Store.ProtocolAnswer(request.Query["protocol"], request.Query["client"]));

			const string prefix = "/rest/v8/";
			if (!path.StartsWith(prefix, StringComparison.Ordinal))
				return Reply.NotFound();
			var route = path.Substring(prefix.Length);
			var baseUrl = request.Scheme + "://" + (request.Host.HasValue ? request.Host.Value : Options.Address);
			string id;

			if (Match(route, "user", out id))
				return method == "GET" ? Reply.Json("user", new { username = user.Username, manualArmingAllowed = user.ManualArmingAllowed }) : Reply.MethodNotAllowed();
			if (Match(route, "user/password", out id))
				return method == "PUT" ? ChangePassword(user, body) : Reply.MethodNotAllowed();
			if (Match(route, "password_validator", out id))
				return method == "PUT" ? Reply.Json("passwordValidationResult", Store.ValidatePassword(body, user.Username)) : Reply.MethodNotAllowed();
			if (Match(route, "provider", out id))
				return method == "GET" ? Reply.Json("provider", Store.Provider) : Reply.MethodNotAllowed();
			if (Match(route, "notification_settings", out id))
				return method == "PUT" ? StoreNotificationSettings(user, body) : Reply.MethodNotAllowed();
			if (Match(route, "sites", out id))
				return method == "GET" ? Reply.Json("site", Store.Sites.Select(SiteJson).ToList()) : Reply.MethodNotAllowed();
			if (Match(route, "sites/*/arming", out id))
				return method == "PUT" ? SetArmed(user, id, body) : Reply.MethodNotAllowed();
			if (Match(route, "sites/*/location", out id))
				return method == "PUT" ? SetLocation(id, body) : Reply.MethodNotAllowed();
			if (Match(route, "sites/*/video_inputs", out id))
				return method != "GET" ? Reply.MethodNotAllowed() : VideoInputs(id);
			if (Match(route, "video_inputs/*/jpg_url", out id))
				return method != "GET" ? Reply.MethodNotAllowed() : ConnectedCamera(id) == null ? Reply.NotFound()
					: Reply.Text(200, baseUrl + "/rest/v8/video_inputs/" + Uri.EscapeDataString(id) + "/image.jpg");
			if (Match(route, "video_inputs/*/image.jpg", out id))
				return method != "GET" ? Reply.MethodNotAllowed() : ConnectedCamera(id) == null ? Reply.NotFound()
					: Reply.Bytes("image/jpeg", Store.PlaceholderJpeg);
			if (Match(route, "alarms", out id))
				return method == "GET" ? Alarms(request, baseUrl) : Reply.MethodNotAllowed();
			if (Match(route, "alarms/*/snapshot.jpg", out id))
			{
				var alarm = Store.FindAlarm(id);
				return method != "GET" ? Reply.MethodNotAllowed() : alarm == null || !alarm.HasSnapshot ? Reply.NotFound()
					: Reply.Bytes("image/jpeg", Store.PlaceholderJpeg);
			}
			if (Match(route, "alarms/*/clip.mp4", out id))
			{
				var alarm = Store.FindAlarm(id);
				return method != "GET" ? Reply.MethodNotAllowed() : alarm == null || !alarm.HasClip ? Reply.NotFound()
					: Reply.Bytes("video/mp4", Store.PlaceholderMp4);
			}
			return Reply.NotFound();
		}

		/// <summary>Matches "a/*/b" against the route; '*' is one segment, handed back unescaped.</summary>
		private static bool Match(string route, string pattern, out string id)
		{
			id = null;
			var parts = route.Split('/');
			var wanted = pattern.Split('/');
			if (parts.Length != wanted.Length)
				return false;
			for (int i = 0; i < parts.Length; i++)
			{
				if (wanted[i] == "*")
				{
					if (parts[i].Length == 0)
						return false;
					id = Uri.UnescapeDataString(parts[i]);
				}
				else if (parts[i] != wanted[i])
					return false;
			}
			return true;
		}

		private object SiteJson(SiteRecord site)
		{
			return new
			{
				siteId = site.SiteId,
				name = site.Name,
				contactPerson = site.ContactPerson,
				phoneNumber = site.PhoneNumber,
				email = site.Email,
				latitude = site.Latitude,
				longitude = site.Longitude,
				videoInputsConnected = site.VideoInputs.Count(c => c.Connected),
				videoInputsDisconnected = site.VideoInputs.Count(c => !c.Connected),
				highPriorityConnectionActive = site.VideoInputs.Any(c => c.HighPriorityConnectionActive),
				siteArmingType = site.SiteArmingType,
				armed = site.Armed,
			};
		}

		private Reply VideoInputs(string siteId)
		{
			var site = Store.FindSite(siteId);
			if (site == null)
				return Reply.NotFound();
			return Reply.Json("videoInput", site.VideoInputs.Select(c => new
			{
				videoInputId = c.VideoInputId,
				name = c.Name,
				connected = c.Connected,
				highPriorityConnectionActive = c.HighPriorityConnectionActive,
			}).ToList());
		}

		private CameraRecord ConnectedCamera(string videoInputId)
		{
			var camera = Store.FindCamera(videoInputId);
			return camera != null && camera.Connected ? camera : null;
		}

		private Reply Alarms(HttpRequest request, string baseUrl)
		{
			int page, pageSize;
			if (!int.TryParse(request.Query["page"], NumberStyles.None, CultureInfo.InvariantCulture, out page))
				page = 0;
			if (!int.TryParse(request.Query["pageSize"], NumberStyles.None, CultureInfo.InvariantCulture, out pageSize) || pageSize == 0)
				pageSize = 100;
			var alarms = Store.AlarmsNewestFirst().Skip(page * pageSize).Take(pageSize).Select(a =>
			{
				var alarmUrl = baseUrl + "/rest/v8/alarms/" + Uri.EscapeDataString(a.AlarmId);
				return new
				{
					alarmId = a.AlarmId,
					title = a.Title,
					dateAndTime = a.DateAndTime,
					description = a.Description,
					snapshotUrl = a.HasSnapshot ? alarmUrl + "/snapshot.jpg" : null,
					clipUrl = a.HasClip ? alarmUrl + "/clip.mp4" : null,
					alarmVideoInputId = a.AlarmVideoInputId,
					alarmSiteId = a.AlarmSiteId,
				};
			}).ToList();
			return Reply.Json("alarm", alarms);
		}

		private Reply SetArmed(UserAccount user, string siteId, string body)
		{
			var site = Store.FindSite(siteId);
			if (site == null)
				return Reply.NotFound();
			var text = (body ?? string.Empty).Trim().Trim('"');
			bool armed;
			if (!bool.TryParse(text, out armed))
				return Reply.Text(400, "The body must be true or false.");
			if (!user.ManualArmingAllowed)
				return Reply.Text(403, "The user may not arm sites.");
			if (site.SiteArmingType != SiteRecord.ManuallyArmed)
				return Reply.Text(403, "The site is not armed manually.");
			if (!site.ArmingPanelOnline)
				return Reply.Text(409, "The arming panel of the site is offline.");
			site.Armed = armed;
			return Reply.Text(200, string.Empty);
		}

		private Reply SetLocation(string siteId, string body)
		{
			var site = Store.FindSite(siteId);
			if (site == null)
				return Reply.NotFound();
			try
			{
				using (var document = JsonDocument.Parse(body))
				{
					var location = document.RootElement.GetProperty("location");
					var latitude = location.GetProperty("latitude").GetDouble();
					var longitude = location.GetProperty("longitude").GetDouble();
					if (latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180)
						return Reply.Text(400, "The location is out of range.");
					site.Latitude = (float)latitude;
					site.Longitude = (float)longitude;
				}
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is FormatException)
			{
				return Reply.Text(400, "The body must be {\"location\":{\"latitude\":..,\"longitude\":..}}.");
			}
			return Reply.Text(200, string.Empty);
		}

		private Reply ChangePassword(UserAccount user, string password)
		{
			var validation = Store.ValidatePassword(password, user.Username);
			if (!validation.Valid)
				return Reply.Json("passwordValidationResult", validation, 400);
			user.Password = password;
			return Reply.Text(200, string.Empty);
		}

		private Reply StoreNotificationSettings(UserAccount user, string body)
		{
			try
			{
				using (var document = JsonDocument.Parse(body))
				{
					var device = document.RootElement.GetProperty("userDevice");
					var setting = new NotificationSetting
					{
						Username = user.Username,
						DeviceId = StringOf(device, "deviceId"),
						DeviceName = StringOf(device, "deviceName"),
						DeviceToken = StringOf(device, "deviceToken"),
						DeviceType = StringOf(device, "deviceType"),
						Enabled = device.TryGetProperty("enabled", out var enabled) && enabled.ValueKind == JsonValueKind.True,
						ReceivedAt = DateTime.Now,
					};
					if (string.IsNullOrEmpty(setting.DeviceId))
						return Reply.Text(400, "userDevice.deviceId is missing.");
					Store.NotificationSettings[setting.DeviceId] = setting;
				}
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
			{
				return Reply.Text(400, "The body must be {\"userDevice\":{...}}.");
			}
			return Reply.Text(200, string.Empty);
		}

		private static string StringOf(JsonElement element, string name)
		{
			JsonElement value;
			return element.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
		}

		private Reply Mailer(HttpRequest request, string body)
		{
			if (request.Path.Value != "/mailer/email.php")
				return Reply.NotFound();
			if (request.Method != "POST")
				return Reply.MethodNotAllowed();
			var report = new CrashReport
			{
				Identifier = request.Query["identifier"],
				Filename = request.Query["filename"],
				Body = body,
				ReceivedAt = DateTime.Now,
			};
			try
			{
				var folder = Path.Combine(Options.DataDirectory, "crashreports");
				Directory.CreateDirectory(folder);
				var name = report.ReceivedAt.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture)
					+ "-" + SafeName(report.Identifier) + "-" + SafeName(report.Filename ?? "report.txt");
				report.SavedPath = Path.Combine(folder, name);
				File.WriteAllText(report.SavedPath, body);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Log("could not save the crash report: " + e.Message);
			}
			Store.CrashReports.Add(report);
			Log("crash report from '" + report.Identifier + "', file '" + report.Filename + "'"
				+ (report.SavedPath != null ? ", saved to " + report.SavedPath : "") + ":" + Environment.NewLine + body);
			return Reply.Text(200, "OK");
		}

		private static string SafeName(string text)
		{
			if (string.IsNullOrEmpty(text))
				return "none";
			return new string(text.Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '_' || c == '-' ? c : '_').ToArray()).TrimStart('.');
		}

		#endregion

		private sealed class Reply
		{
			public int Status;
			public string ContentType;
			public byte[] Content = new byte[0];
			public bool Challenge;

			public static Reply Text(int status, string text)
			{
				return new Reply { Status = status, ContentType = "text/plain; charset=utf-8", Content = Encoding.UTF8.GetBytes(text) };
			}

			/// <summary>The body is an object whose one key wraps the payload.</summary>
			public static Reply Json(string key, object payload, int status = 200)
			{
				var content = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object> { { key, payload } }, OutJson);
				return new Reply { Status = status, ContentType = "application/json; charset=utf-8", Content = content };
			}

			public static Reply Bytes(string contentType, byte[] content)
			{
				return new Reply { Status = 200, ContentType = contentType, Content = content };
			}

			public static Reply Unauthorized()
			{
				var reply = Text(401, "Unauthorized");
				reply.Challenge = true;
				return reply;
			}

			public static Reply NotFound()
			{
				return Text(404, "Not found");
			}

			public static Reply MethodNotAllowed()
			{
				return Text(405, "Method not allowed");
			}
		}

		/// <summary>Leaves Ctrl+C and SIGTERM to the caller (tests, or Program).</summary>
		private sealed class PlainLifetime : IHostLifetime
		{
			public Task WaitForStartAsync(CancellationToken cancellationToken)
			{
				return Task.CompletedTask;
			}

			public Task StopAsync(CancellationToken cancellationToken)
			{
				return Task.CompletedTask;
			}
		}
	}
}
