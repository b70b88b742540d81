/*
 * A launcher activity that chooses the first view model before navigation starts: the login view
 * when the stored login data is not valid; otherwise the site card view on phones that do not use
 * a side menu for info, or the sites view in all other cases. NoHistory keeps the splash screen
 * out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using Cirrious.MvvmCross.Droid.Platform;
using MelleRio.Core;
using QuasaDex.Resources;
using QuasaDex.Resources.Core;

namespace MelleRio.UI.Droid
{
	[Activity(
		Label = "Site Monitor"
		, MainLauncher = true
		, NoHistory = true
		, ScreenOrientation = ScreenOrientation.Portrait
		, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
	    , Theme="@style/MelleRio.Theme"
	)]
	public class SplashScreen 
		: MvxActionBarSplashScreenActivity
	{
		public SplashScreen()
			: base (Resource.Layout.SplashScreen)
		{

		}

		protected override void TriggerFirstNavigate ()
		{
            var platformService = Cirrious.CrossCore.Mvx.Resolve<IPlatformService> ();
            var loginService = Cirrious.CrossCore.Mvx.Resolve<ILoginDataService> ();

			if (loginService.IsValid) {
                if (platformService.IsPhone && !platformService.IsUsingSideMenuForInfoViewModel) {
					// Each branch replaces the registered IMvxAppStart, so the choice made here
					// decides the first screen.
					Cirrious.CrossCore.Mvx.RegisterSingleton<Cirrious.MvvmCross.ViewModels.IMvxAppStart>(
						new Cirrious.MvvmCross.ViewModels.MvxAppStart<SitesCardViewModel>());
				} else {
					Cirrious.CrossCore.Mvx.RegisterSingleton<Cirrious.MvvmCross.ViewModels.IMvxAppStart>(
						new Cirrious.MvvmCross.ViewModels.MvxAppStart<SitesViewModel>());
				}
			} else {
				Cirrious.CrossCore.Mvx.RegisterSingleton<Cirrious.MvvmCross.ViewModels.IMvxAppStart>(
					new Cirrious.MvvmCross.ViewModels.MvxAppStart<LoginViewModel>());
			}

			// This must come after the registration, because the base starts navigation from the
			// IMvxAppStart registered at that moment.
			base.TriggerFirstNavigate ();
		}
	}
}
