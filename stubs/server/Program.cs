// Part of the stand-in for the site-monitor server: the command line.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace SiteMonitor.Server
{
	public static class Program
	{
		private const string Usage = "usage: SiteMonitor.Server [--address 127.0.0.1] [--seed seed.json] [--https-port 443] [--http-port 80] [--data DIR] [--quiet]";

		public static int Main(string[] args)
		{
			var options = new ServerOptions();
			for (int i = 0; i < args.Length; i++)
			{
				var name = args[i];
				if (name == "--quiet")
				{
					options.Log = null;
					continue;
				}
				if (name == "--help" || name == "-h")
				{
					Console.WriteLine(Usage);
					return 0;
				}
				int port;
				var value = ++i < args.Length ? args[i] : null;
				if (value != null && name == "--address")
					options.Address = value;
				else if (value != null && name == "--seed")
					options.SeedPath = value;
				else if (value != null && name == "--data")
					options.DataDirectory = value;
				else if (int.TryParse(value, out port) && name == "--https-port")
					options.HttpsPort = port;
				else if (int.TryParse(value, out port) && name == "--http-port")
					options.HttpPort = port;
				else
				{
					Console.Error.WriteLine(Usage);
					return 2;
				}
			}

			using (var stopped = new ManualResetEventSlim())
			using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stopped.Set(); }))
			using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stopped.Set(); }))
			using (var server = SiteMonitorServer.Start(options))
			{
				Console.WriteLine("Site Monitor stand-in server: REST on " + server.BaseUrl + "/rest, crash-report mailer on http://"
					+ options.Address + ":" + options.HttpPort + "/mailer/email.php");
				Console.WriteLine("seed: " + Path.GetFullPath(options.SeedPath) + "; crash reports: " + Path.Combine(options.DataDirectory, "crashreports")
					+ "; Ctrl+C stops");
				stopped.Wait();
				Console.WriteLine("stopping");
			}
			return 0;
		}
	}
}
