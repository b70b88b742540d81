// Part of the plain stand-in for the Android host (Mono.Android): Android.Webkit.WebView (keeps what it was asked to load) and WebViewClient.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	[Register("android/webkit/WebView")]
	public class WebView : ViewGroup
	{
		WebViewClient _client;

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		// Host: what was loaded (LoadData/LoadDataWithBaseURL keep Data and Url).
		public string Data { get; private set; }
		public string MimeType { get; private set; }
		public string Encoding { get; private set; }
		public string BaseUrl { get; private set; }
		public string Url { get; private set; }

		public WebViewClient WebViewClient
		{
			get { return _client; }
		}

		public virtual void SetWebViewClient(WebViewClient client)
		{
			_client = client;
		}

		public virtual void LoadData(string data, string mimeType, string encoding)
		{
			Data = data;
			MimeType = mimeType;
			Encoding = encoding;
			BaseUrl = null;
			Url = "data:" + mimeType;
			Loaded();
		}

		public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Data = data;
			MimeType = mimeType;
			Encoding = encoding;
			BaseUrl = baseUrl;
			Url = baseUrl;
			Loaded();
		}

		/// <summary>
		/// Nothing is parsed or rendered here, unlike Android's WebView; the client only gets a
		/// posted OnPageFinished, which is skipped if a later load changed Url first.
		/// </summary>
		void Loaded()
		{
			var url = Url;
			if (_client != null)
				Post(() => {
					if (_client != null && Url == url)
						_client.OnPageFinished(this, url);
				});
		}
	}

	public class WebViewClient : Java.Lang.Object
	{
		public WebViewClient()
		{
		}

		public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			return false;
		}

		public virtual void OnPageFinished(WebView view, string url)
		{
		}
	}
}
