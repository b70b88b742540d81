// Part of the stand-in for the site-monitor server: where it listens and what it loads.
using System;
using System.IO;

namespace SiteMonitor.Server
{
	public sealed class ServerOptions
	{
		private static string Beside(string name)
		{
			return Path.Combine(AppContext.BaseDirectory, name);
		}

		/// <summary>The one address served (never all of them).</summary>
		public string Address { get; set; } = "127.0.0.1";
		/// <summary>The REST API (the app always uses https on 443).</summary>
		public int HttpsPort { get; set; } = 443;
		/// <summary>The crash-report mailer (plain http).</summary>
		public int HttpPort { get; set; } = 80;

		public string SeedPath { get; set; } = Beside("seed.json");
		public string CertificatePath { get; set; } = Beside(Path.Combine("certs", "server.crt"));
		public string CertificateKeyPath { get; set; } = Beside(Path.Combine("certs", "server.key"));
		public string PlaceholderJpegPath { get; set; } = Beside(Path.Combine("media", "placeholder.jpg"));
		public string PlaceholderMp4Path { get; set; } = Beside(Path.Combine("media", "placeholder.mp4"));

		/// <summary>Crash reports are written to its "crashreports" folder.</summary>
		public string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "sitemonitor-server");

		/// <summary>Gets one line per request and per crash report; null for silence.</summary>
		public Action<string> Log { get; set; } = Console.WriteLine;
	}
}
