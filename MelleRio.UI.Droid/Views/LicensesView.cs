/*
 * Activity that shows the licenses text through TextPresentingView, adding only its view model
 * type and a localized action bar title.
 */
using Android.App;
using QuasaDex.Core.Localization;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	[Activity(Label="")]
	public class LicensesView : TextPresentingView {

		public new LicensesViewModel ViewModel {
			get { return (LicensesViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);

			SupportActionBar.Title = I18nProvider.GetString("info_item_licenses");
		}
	}
}
