/*
 * Counts started and resumed activities to tell whether the app is in the foreground, and
 * publishes launch, enter-foreground and enter-background messages on the MvvmCross messenger. The
 * framework calls OnStart, OnResume, OnPause and OnStop for each activity. The started count
 * drives the launch and foreground/background messages, while the resumed count drives
 * ApplicationState. The first activity that is not a splash screen counts as the launch.
 */
using Android.App;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using QuasaDex.Core;

namespace QuasaDex.UI.Droid
{
    public enum AndroidApplicationState
    {
        Background,
        Foreground
    }

    public interface IAndroidApplicationStateMonitor
    {
        AndroidApplicationState ApplicationState { get; }
    }

    public class AndroidLifetimeMonitor : MvxAndroidLifetimeMonitor, IAndroidApplicationStateMonitor
    {
        /// <summary>
        /// Activities between OnStart and OnStop. Going from 0 to 1 after launch means a return to
        /// the foreground, and dropping to 0 means the app entered the background.
        /// </summary>
        private int _numberOfStartedActivities;
        private int _numberOfResumedActivities;
        private bool _isFirstLaunch = true;

        public AndroidLifetimeMonitor()
        {
        }

        public AndroidApplicationState ApplicationState
        {
            get
            {
                // The app is foreground only while at least one activity is between OnResume and
                // OnPause.
                return (_numberOfResumedActivities > 0) ? AndroidApplicationState.Foreground : AndroidApplicationState.Background;
            }
        }

        public override void OnStart(Activity activity)
        {
            base.OnStart(activity);

            // If a splash screen starts again, the launch state is reset, so the next real
            // activity is reported as a new launch rather than as a foreground entry.
            if (activity is IMvxAndroidSplashScreenActivity && !_isFirstLaunch)
            {
                _isFirstLaunch = true;
            }

            if (_isFirstLaunch)
            {
                // Splash screens never publish the launch message themselves, and the flag stays
                // set until a real activity starts.
                if (!(activity is IMvxAndroidSplashScreenActivity))
                {
                    _isFirstLaunch = false;
                    NotifyDidFinishLaunching();
                }
            }
            else if (_numberOfStartedActivities == 0)
            {
                // Only the first activity started from zero publishes this message, and only after
                // launch has been reported.
                NotifyWillEnterForeground();
            }

            _numberOfStartedActivities++;
        }

        public override void OnResume(Activity activity)
        {
            base.OnResume(activity);
            _numberOfResumedActivities++;
        }

        public override void OnPause(Activity activity)
        {
            base.OnPause(activity);
            _numberOfResumedActivities--;
        }

        public override void OnStop(Activity activity)
        {
            base.OnStop(activity);

            _numberOfStartedActivities--;
            if (_numberOfStartedActivities == 0)
            {
                NotifyDidEnterBackground();
            }
        }

        private void NotifyDidFinishLaunching()
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            messenger.Publish(new ApplicationFinishedLaunchingMessage(this));
        }

        private void NotifyWillEnterForeground()
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            messenger.Publish(new ApplicationWillEnterForegroundMessage(this));
        }

        private void NotifyDidEnterBackground()
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            messenger.Publish(new ApplicationDidEnterBackgroundMessage(this));
        }
    }
}
