// Stand-in for MvvmCross 3's Network plugin (Cirrious.MvvmCross.Plugins.Network): REST over HttpWebRequest, and reachability from this machine's name resolution.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Network.Reachability;
using Cirrious.MvvmCross.Plugins.Network.Rest;

namespace Cirrious.MvvmCross.Plugins.Network.Rest
{
	public class MvxRestRequest
	{
		public MvxRestRequest (string url, string verb = "GET", string accept = "application/json", string tag = null)
			: this (new Uri (url), verb, accept, tag)
		{
		}

		/// <summary>
		/// The tag argument is dropped here, whereas MvvmCross keeps it in the request's Tag
		/// property and hands it back on the response.
		/// </summary>
		public MvxRestRequest (Uri uri, string verb = "GET", string accept = "application/json", string tag = null)
		{
			Uri = uri;
			Verb = verb;
			Accept = accept;
		}

		public Uri Uri { get; set; }

		public string Verb { get; set; }

		public string Accept { get; set; }

		public ICredentials Credentials { get; set; }

		public virtual bool NeedsRequestStream {
			get { return false; }
		}

		public virtual void ProcessRequestStream (Stream stream)
		{
		}
	}

	public class MvxStringRestRequest : MvxRestRequest
	{
		public MvxStringRestRequest (string url, string body, string verb = "POST", string accept = "application/json", string tag = null)
			: this (new Uri (url), body, verb, accept, tag)
		{
		}

		public MvxStringRestRequest (Uri uri, string body, string verb = "POST", string accept = "application/json", string tag = null)
			: base (uri, verb, accept, tag)
		{
			Body = body;
			ContentType = "text/plain";
		}

		public string Body { get; set; }

		public string ContentType { get; set; }

		public override bool NeedsRequestStream {
			get { return Body != null; }
		}

		public override void ProcessRequestStream (Stream stream)
		{
			var bytes = Encoding.UTF8.GetBytes (Body);
			stream.Write (bytes, 0, bytes.Length);
		}
	}

	public class MvxStreamRestResponse
	{
		/// <summary>
		/// Only the stream is carried here; the MvvmCross response also carries the status code,
		/// the cookies and the request's tag.
		/// </summary>
		public Stream Stream { get; set; }
	}

	public interface IMvxRestClient
	{
		void MakeRequest (MvxRestRequest restRequest, Action<MvxStreamRestResponse> successAction, Action<Exception> errorAction);
	}

	/// <summary>Runs each request with HttpWebRequest on a worker thread; a non-success status arrives as the WebException that carries the HttpWebResponse.</summary>
	public class MvxRestClient : IMvxRestClient
	{
		public void MakeRequest (MvxRestRequest restRequest, Action<MvxStreamRestResponse> successAction, Action<Exception> errorAction)
		{
			Task.Run (async () => {
				HttpWebResponse response;
				try {
					response = (HttpWebResponse)await CreateRequest (restRequest).GetResponseAsync ().ConfigureAwait (false);
				} catch (Exception exception) {
					errorAction (exception);
					return;
				}
				using (response) {
					successAction (new MvxStreamRestResponse { Stream = response.GetResponseStream () });
				}
			});
		}

		static WebRequest CreateRequest (MvxRestRequest restRequest)
		{
			var request = (HttpWebRequest)WebRequest.Create (restRequest.Uri);
			request.Method = restRequest.Verb;
			request.Accept = restRequest.Accept;
			request.Credentials = restRequest.Credentials;
			var stringRequest = restRequest as MvxStringRestRequest;
			if (stringRequest != null && stringRequest.Body != null)
				request.ContentType = stringRequest.ContentType;
			if (restRequest.NeedsRequestStream) {
				using (var stream = request.GetRequestStream ())
					restRequest.ProcessRequestStream (stream);
			}
			return request;
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.Network.Reachability
{
	public interface IMvxReachability
	{
		bool IsHostReachable (string host);
	}

	/// <summary>Answers from this machine's own name resolution; nothing is sent to the host asked about.</summary>
	public class MvxReachability : IMvxReachability
	{
		public bool IsHostReachable (string host)
		{
			if (string.IsNullOrEmpty (host))
				return false;
			IPAddress address;
			if (IPAddress.TryParse (host, out address))
				return true;
			try {
				return Dns.GetHostAddresses (host).Length > 0;
			} catch (Exception) {
				return false;
			}
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.Network
{
	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader ();

		public void EnsureLoaded ()
		{
			Mvx.RegisterSingleton<IMvxRestClient> (new MvxRestClient ());
			Mvx.RegisterSingleton<IMvxReachability> (new MvxReachability ());
		}
	}
}
