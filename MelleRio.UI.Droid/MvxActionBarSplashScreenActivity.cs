using Android.OS;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Platform;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// A splash screen with an action bar theme: shows its layout, initializes the app's Setup, then navigates to the first view model.
	/// </summary>
	public abstract class MvxActionBarSplashScreenActivity : MvxActionBarActivity, IMvxAndroidSplashScreenActivity
	{
		private readonly int _resourceId;

		protected MvxActionBarSplashScreenActivity(int resourceId)
		{
			_resourceId = resourceId;
		}

		protected override void OnCreate(Bundle bundle)
		{
			// MvvmCross setup must exist before base.OnCreate, which uses it to create the view
			// model.
			MvxAndroidSetupSingleton.EnsureInitialized(ApplicationContext, GetType().Assembly);
			base.OnCreate(bundle);
			SetContentView(_resourceId);
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Runs on every resume, so the app start is triggered again each time the splash
			// screen comes back.
			TriggerFirstNavigate();
		}

		protected virtual void TriggerFirstNavigate()
		{
			Mvx.Resolve<IMvxAppStart>().Start();
		}
	}
}
