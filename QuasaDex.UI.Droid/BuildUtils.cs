using Android.OS;
using System;

namespace QuasaDex.UI.Droid
{
    public static class BuildUtils
    {
        /// <summary>
        /// This method will execute the action parameter starting from the version code SDK parameter.
        /// This is useful for running code that only works on certain versions of  Android
        /// </summary>
        public static void ExecuteStartingFrom(BuildVersionCodes versionCode, Action action)
        {
            // Runs on versionCode itself and on every later version.
            if (Build.VERSION.SdkInt >= versionCode)
            {
                action();
            }
        }

        /// <summary>
        /// This method will execute the belowVersion parameter up to and including the version code SDK parameter,
        /// and the optional fromVersion parameter on later versions.
        /// This is useful for running code that only works on certain versions of  Android
        /// </summary>
        public static void ExecuteUpUntil(BuildVersionCodes versionCode, Action belowVersion, Action fromVersion = null)
        {
            // belowVersion runs on versionCode and earlier, and fromVersion only from the next API
            // level on. With fromVersion null, later versions run nothing.
            if (Build.VERSION.SdkInt > versionCode)
            {
                if (fromVersion != null)
                {
                    fromVersion();
                }
            }
            else
            {
                belowVersion();
            }
        }
    }
}
