// Part of the stand-in for the site-monitor server: the live data, loaded from the JSON seed
// and changed by the requests (held in memory only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SiteMonitor.Server
{
	public sealed class UserAccount
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public bool ManualArmingAllowed { get; set; }
	}

	public sealed class CameraRecord
	{
		public string VideoInputId { get; set; }
		public string Name { get; set; }
		public bool Connected { get; set; }
		public bool HighPriorityConnectionActive { get; set; }
	}

	public sealed class SiteRecord
	{
		public const int ManuallyArmed = 1;

		public string SiteId { get; set; }
		public string Name { get; set; }
		public string ContactPerson { get; set; }
		public string PhoneNumber { get; set; }
		public string Email { get; set; }
		/// <summary>0/0 means the site has no location.</summary>
		public float Latitude { get; set; }
		public float Longitude { get; set; }
		public int SiteArmingType { get; set; }
		public bool Armed { get; set; }
		public bool ArmingPanelOnline { get; set; } = true;
		public List<CameraRecord> VideoInputs { get; set; } = new List<CameraRecord>();
	}

	public sealed class AlarmRecord
	{
		public string AlarmId { get; set; }
		public string Title { get; set; }
		/// <summary>"yyyy-MM-dd HH:mm".</summary>
		public string DateAndTime { get; set; }
		public string Description { get; set; }
		public string AlarmSiteId { get; set; }
		public string AlarmVideoInputId { get; set; }
		public bool HasSnapshot { get; set; }
		public bool HasClip { get; set; }
	}

	public sealed class ProviderInfo
	{
		public string Name { get; set; }
		public string Email { get; set; }
		public string PhoneNumber { get; set; }
	}

	public sealed class ProtocolSupport
	{
		public const string Supported = "SUPPORTED";
		public const string Unsupported = "UNSUPPORTED";

		/// <summary>The protocol versions served; any other gets UNSUPPORTED.</summary>
		public List<string> Protocols { get; set; } = new List<string> { "8" };
		/// <summary>The answer for a client not listed in <see cref="Clients"/>.</summary>
		public string Default { get; set; } = Supported;
		/// <summary>Client id ("AndroidV1.0") to answer.</summary>
		public Dictionary<string, string> Clients { get; set; } = new Dictionary<string, string>();
	}

	public sealed class NotificationSetting
	{
		public string Username { get; set; }
		public string DeviceId { get; set; }
		public string DeviceName { get; set; }
		public string DeviceToken { get; set; }
		public bool Enabled { get; set; }
		public string DeviceType { get; set; }
		public DateTime ReceivedAt { get; set; }
	}

	public sealed class CrashReport
	{
		public string Identifier { get; set; }
		public string Filename { get; set; }
		public string Body { get; set; }
		public DateTime ReceivedAt { get; set; }
		/// <summary>Where the report was written, or null.</summary>
		public string SavedPath { get; set; }
	}

	public sealed class RequestLogEntry
	{
		public DateTime Time { get; set; }
		public string Method { get; set; }
		public string Path { get; set; }
		/// <summary>The query string with its leading '?', or empty.</summary>
		public string Query { get; set; }
		public string Body { get; set; }
		/// <summary>The authenticated user, or null.</summary>
		public string Username { get; set; }
		public int StatusCode { get; set; }

		public override string ToString()
		{
			var line = Time.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + Method + " " + Path + Query + " -> " + StatusCode;
			if (Username != null)
				line += " [" + Username + "]";
			if (!string.IsNullOrEmpty(Body))
			{
				var body = Body.Replace("\r", "\\r").Replace("\n", "\\n");
				line += " body: " + (body.Length > 200 ? body.Substring(0, 200) + "..." : body);
			}
			return line;
		}
	}

	public sealed class PasswordValidation
	{
		public bool Valid { get; set; }
		public List<string> ValidationResults { get; set; } = new List<string>();
	}

	/// <summary>
	/// The server's state. The request handlers hold <see cref="SyncRoot"/> while they read or
	/// change it; code outside the server should do the same while the server runs.
	/// </summary>
	public sealed class Store
	{
		private static readonly JsonSerializerOptions SeedJsonOptions = new JsonSerializerOptions
		{
			PropertyNameCaseInsensitive = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true,
		};

		public object SyncRoot { get; } = new object();

		public List<UserAccount> Users { get; set; } = new List<UserAccount>();
		public List<SiteRecord> Sites { get; set; } = new List<SiteRecord>();
		public List<AlarmRecord> Alarms { get; set; } = new List<AlarmRecord>();
		public ProviderInfo Provider { get; set; } = new ProviderInfo();
		public ProtocolSupport ProtocolSupport { get; set; } = new ProtocolSupport();

		/// <summary>The latest notification settings per deviceId.</summary>
		public Dictionary<string, NotificationSetting> NotificationSettings { get; } = new Dictionary<string, NotificationSetting>();
		public List<CrashReport> CrashReports { get; } = new List<CrashReport>();
		public List<RequestLogEntry> Requests { get; } = new List<RequestLogEntry>();

		/// <summary>Served as every camera image and alarm snapshot.</summary>
		public byte[] PlaceholderJpeg { get; set; } = new byte[0];
		/// <summary>Served as every alarm clip.</summary>
		public byte[] PlaceholderMp4 { get; set; } = new byte[0];

		public static Store Load(string seedPath)
		{
			return FromJson(File.ReadAllText(seedPath));
		}

		public static Store FromJson(string json)
		{
			var store = JsonSerializer.Deserialize<Store>(json, SeedJsonOptions) ?? new Store();
			store.Users = store.Users ?? new List<UserAccount>();
			store.Sites = store.Sites ?? new List<SiteRecord>();
			store.Alarms = store.Alarms ?? new List<AlarmRecord>();
			store.Provider = store.Provider ?? new ProviderInfo();
			store.ProtocolSupport = store.ProtocolSupport ?? new ProtocolSupport();
			foreach (var site in store.Sites)
				site.VideoInputs = site.VideoInputs ?? new List<CameraRecord>();
			store.Check();
			return store;
		}

		private void Check()
		{
			var ids = new HashSet<string>();
			foreach (var site in Sites)
			{
				if (string.IsNullOrEmpty(site.SiteId) || !ids.Add("site " + site.SiteId))
					throw new InvalidDataException("Seed: missing or repeated siteId '" + site.SiteId + "'.");
				foreach (var camera in site.VideoInputs)
					if (string.IsNullOrEmpty(camera.VideoInputId) || !ids.Add("camera " + camera.VideoInputId))
						throw new InvalidDataException("Seed: missing or repeated videoInputId '" + camera.VideoInputId + "'.");
			}
			foreach (var alarm in Alarms)
			{
				if (string.IsNullOrEmpty(alarm.AlarmId) || !ids.Add("alarm " + alarm.AlarmId))
					throw new InvalidDataException("Seed: missing or repeated alarmId '" + alarm.AlarmId + "'.");
				if (!string.IsNullOrEmpty(alarm.AlarmSiteId) && FindSite(alarm.AlarmSiteId) == null)
					throw new InvalidDataException("Seed: alarm " + alarm.AlarmId + " names the unknown site " + alarm.AlarmSiteId + ".");
				if (!string.IsNullOrEmpty(alarm.AlarmVideoInputId) && FindCamera(alarm.AlarmVideoInputId) == null)
					throw new InvalidDataException("Seed: alarm " + alarm.AlarmId + " names the unknown camera " + alarm.AlarmVideoInputId + ".");
			}
		}

		public UserAccount Authenticate(string username, string password)
		{
			var user = FindUser(username);
			return user != null && user.Password == password ? user : null;
		}

		public UserAccount FindUser(string username)
		{
			return Users.FirstOrDefault(u => u.Username == username);
		}

		public SiteRecord FindSite(string siteId)
		{
			return Sites.FirstOrDefault(s => s.SiteId == siteId);
		}

		public CameraRecord FindCamera(string videoInputId)
		{
			return Sites.SelectMany(s => s.VideoInputs).FirstOrDefault(c => c.VideoInputId == videoInputId);
		}

		public AlarmRecord FindAlarm(string alarmId)
		{
			return Alarms.FirstOrDefault(a => a.AlarmId == alarmId);
		}

		/// <summary>The alarms newest first (by dateAndTime).</summary>
		public List<AlarmRecord> AlarmsNewestFirst()
		{
			return Alarms.OrderByDescending(a => ParseDate(a.DateAndTime)).ToList();
		}

		private static DateTime ParseDate(string text)
		{
			DateTime date;
			return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
		}

		/// <summary>SUPPORTED, DEPRECATED or UNSUPPORTED.</summary>
		public string ProtocolAnswer(string protocol, string clientId)
		{
			if (protocol == null || !ProtocolSupport.Protocols.Contains(protocol))
				return ProtocolSupport.Unsupported;
			string answer;
			if (clientId != null && ProtocolSupport.Clients.TryGetValue(clientId, out answer))
				return answer;
			return ProtocolSupport.Default ?? ProtocolSupport.Supported;
		}

		/// <summary>One English message per broken rule.</summary>
		public static PasswordValidation ValidatePassword(string password, string username)
		{
			var result = new PasswordValidation();
			password = password ?? string.Empty;
			if (password.Length < 8)
				result.ValidationResults.Add("The password must be at least 8 characters long.");
			if (!password.Any(char.IsLetter))
				result.ValidationResults.Add("The password must contain at least one letter.");
			if (!password.Any(char.IsDigit))
				result.ValidationResults.Add("The password must contain at least one digit.");
			if (username != null && string.Equals(password, username, StringComparison.OrdinalIgnoreCase))
				result.ValidationResults.Add("The password must not be the same as the user name.");
			result.Valid = result.ValidationResults.Count == 0;
			return result;
		}
	}
}
