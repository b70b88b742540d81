/*
 * Base Android setup whose lifetime monitor also serves as the app's application-state monitor.
 */
using Android.Content;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Platform;
using Cirrious.MvvmCross.Droid.Views;

namespace QuasaDex.UI.Droid
{
    public abstract class AbstractSetup : MvxAndroidSetup
    {
        protected AbstractSetup (Context applicationContext) : base(applicationContext)
        {
        }

        protected override MvxAndroidLifetimeMonitor CreateLifetimeMonitor()
        {
            var lifetimeMonitor = new AndroidLifetimeMonitor();
            // This is the same instance that is returned below, so state queries read the counters
            // the framework updates.
            Mvx.RegisterSingleton<IAndroidApplicationStateMonitor>(lifetimeMonitor);

            return lifetimeMonitor;
        }
    }
}
