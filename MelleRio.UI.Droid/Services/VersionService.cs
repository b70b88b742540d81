/*
 * Reads the version name and version code from the installed package on each access and joins
 * them; name 2.1 and code 42 give "2.1 (42)".
 */
using Cirrious.CrossCore.Droid;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// The app's version from its package.
	/// </summary>
	public class VersionService : IVersionService
	{
		private readonly IMvxAndroidGlobals _globals;

		public VersionService(IMvxAndroidGlobals globals)
		{
			_globals = globals;
		}

		/// <summary>
		/// Not cached: each property call asks the PackageManager again, and CurrentVersionString
		/// does so twice.
		/// </summary>
		private Android.Content.PM.PackageInfo PackageInfo
		{
			get
			{
				var context = _globals.ApplicationContext;
				return context.PackageManager.GetPackageInfo(context.PackageName, 0);
			}
		}

		public string CurrentVersionName
		{
			get { return PackageInfo.VersionName; }
		}

		public string CurrentVersionCode
		{
			get { return PackageInfo.VersionCode.ToString(); }
		}

		public string CurrentVersionString
		{
			get { return CurrentVersionName + " (" + CurrentVersionCode + ")"; }
		}
	}
}
