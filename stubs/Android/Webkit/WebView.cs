// Part of the plain stand-in for the Android host (Mono.Android): Android.Webkit.WebView (keeps what it was asked to load) and WebViewClient.
using System;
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

		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public WebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		// Host: what was loaded (LoadData/LoadDataWithBaseURL keep Data; LoadUrl keeps Url).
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

		public virtual void LoadUrl(string url)
		{
			Data = null;
			Url = url;
			Loaded();
		}

		void Loaded()
		{
			var url = Url;
			if (_client != null)
				Post(() => {
					if (_client != null && Url == url)
						_client.OnPageFinished(this, url);
				});
		}

		// Host: a tap on a link in the page. The client may take it (ShouldOverrideUrlLoading); otherwise it loads.
		public bool OpenLink(string url)
		{
			if (_client != null && _client.ShouldOverrideUrlLoading(this, url))
				return true;
			LoadUrl(url);
			return false;
		}
	}

	public class WebViewClient : Java.Lang.Object
	{
		public WebViewClient()
		{
		}

		protected WebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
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
