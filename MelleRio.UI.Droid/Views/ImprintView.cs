/*
 * Activity that shows the imprint text through TextPresentingView, adding only its view model type
 * and a localized action bar title set after the base OnCreate has built the web view.
 */
using Android.App;
using QuasaDex.Core.Localization;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	[Activity(Label="", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	public class ImprintView : TextPresentingView {
		public new ImprintViewModel ViewModel {
			get { return (ImprintViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);

			SupportActionBar.Title = I18nProvider.GetString("info_item_imprint");
		}
	}
}
