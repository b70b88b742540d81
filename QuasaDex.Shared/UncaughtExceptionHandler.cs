/*
 * Writes unhandled exceptions to one dump file in the personal folder and sends that file to a
 * crash mailer on the next start. StartMonitoringUncaughtExceptions must run first: it creates the
 * HttpClient, posts any existing dump, and then subscribes to AppDomain.UnhandledException.
 * Calling it twice subscribes twice.
 */
using System;
using System.IO;
using System.Net.Http;

namespace QuasaDex.Shared
{
	public class UncaughtExceptionHandler
	{
		private const string MailerBaseUrl = "http://crashreports.example/mailer/email.php";
		private const string MailerParamIdentifier = "identifier";
		private const string MailerParamFilename = "filename";

		private string _projectIdentifier;

		private HttpClient _httpClient;

		public UncaughtExceptionHandler(string identifier)
		{
			_projectIdentifier = identifier;
		}

		public void StartMonitoringUncaughtExceptions()
		{
			InitializeHttpClient();
			SendPreviouslyUnhandledException();

			AppDomain.CurrentDomain.UnhandledException += OnUncaughtException;
		}

		private void InitializeHttpClient()
		{
			_httpClient = new HttpClient();
		}

		private void SendPreviouslyUnhandledException()
		{
			var exceptionDumpFileName = GetExceptionDumpFileName();
			if (File.Exists(exceptionDumpFileName))
			{
				var exceptionDump = File.ReadAllText(exceptionDumpFileName, System.Text.Encoding.UTF8);

				var httpContent = new StringContent(exceptionDump, System.Text.Encoding.UTF8);
				// The post is not awaited, so startup continues while the upload runs, and the
				// name is always sent as exception.txt to match GetExceptionDumpFileName.
				_httpClient.PostAsync(MailerBaseUrl + "?" + MailerParamIdentifier + "=" + _projectIdentifier + 
					"&" + MailerParamFilename + "=" + "exception.txt", httpContent).ContinueWith(post =>
				{
					// the dump is kept until the mailer has taken it
					if (post.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && post.Result.IsSuccessStatusCode)
					{
						File.Delete(exceptionDumpFileName);
					}
				});
			}
		}

		private void OnUncaughtException(object sender, UnhandledExceptionEventArgs args)
		{
			var exception = args.ExceptionObject as Exception;
			if (exception != null)
			{
				var exceptionDumpFileName = GetExceptionDumpFileName();
				var now = DateTime.Now;
				// The dump starts with the local date and time on its own line, followed by the
				// exception text, and it overwrites any earlier dump not yet sent.
				var exceptionDump = now.ToShortDateString() + " " + now.ToShortTimeString() + "\n" + exception;
				File.WriteAllText(exceptionDumpFileName, exceptionDump, System.Text.Encoding.UTF8);

				Console.WriteLine(exception);
			}
		}

		private String GetExceptionDumpFileName()
		{
			// The path is fixed, so only one dump is kept at a time.
			var docPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			return Path.Combine(docPath, "exception.txt");
		}

	}
}
