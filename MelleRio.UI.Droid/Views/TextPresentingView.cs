/*
 * Base activity that shows an HTML string from an AbstractHtmlPresentingViewModel in a WebView. On
 * creation it sets the WebView layout, installs CustomProtocolsSupportingClient, and binds so that
 * each change to HtmlString reloads the page. The client lets http and https links load inside the
 * WebView and raises OpenCustomProtocolUrl for any other scheme. The activity answers that event
 * by starting an ActionView intent for the URL. The home button closes the activity.
 */
using System;
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Content;
using Android.Net;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
    public abstract class TextPresentingView : MelleRioActivity {

        private WebView _webView;

        protected TextPresentingView() {
        }

        public new AbstractHtmlPresentingViewModel ViewModel {
			get { return (AbstractHtmlPresentingViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

        protected WebView WebView {
            get {
                return _webView;
            }
        }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView(Resource.Layout.WebView);

            var webViewClient = new CustomProtocolsSupportingClient ();
            webViewClient.OpenCustomProtocolUrl += (sender, url) => {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                // When no installed app handles the scheme, the exception is swallowed and the tap
                // does nothing.
                try {
                    StartActivity(intent);
                } catch (ActivityNotFoundException) {
                }
            };

			_webView = FindViewById<WebView>(Resource.Id.webView);
			_webView.SetWebViewClient(webViewClient);

            CreateBindings();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home) {
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		private void CreateBindings()
		{
            var set = this.CreateBindingSet<TextPresentingView, AbstractHtmlPresentingViewModel>();
            // For("Object") attaches no view property; the binding only calls LoadHtmlString
            // whenever HtmlString changes.
            set.Bind ().For ("Object").To (vm => vm.HtmlString).WhenSourceChanges (LoadHtmlString);
            set.Apply ();
		}

        private void LoadHtmlString() {
            _webView.LoadData (ViewModel.HtmlString, "text/html", null);
        }
	}

    public class CustomProtocolsSupportingClient : WebViewClient {

        public CustomProtocolsSupportingClient() {
        }

        public event EventHandler<string> OpenCustomProtocolUrl;

        public override bool ShouldOverrideUrlLoading (WebView view, string url)
        {
            // The scheme check ignores case, so "HTTPS:" also stays in the WebView; returning
            // false lets the WebView load the page itself.
            if (url.StartsWith ("http:", StringComparison.CurrentCultureIgnoreCase) || 
                url.StartsWith ("https:", StringComparison.CurrentCultureIgnoreCase)) {

                return false;
            }

            // Any other scheme, for example mailto: or tel:, is reported to subscribers, and
            // returning true stops the WebView from loading it.
            RaiseOpenCustomProtocolUrl (url);

            return true;
        }

        #region Raising events

        void RaiseOpenCustomProtocolUrl (string url)
        {
            // With no subscriber the URL is dropped, yet ShouldOverrideUrlLoading still returns
            // true.
            if (OpenCustomProtocolUrl != null) {
                OpenCustomProtocolUrl (this, url);
            }
        }

        #endregion
    }
}
