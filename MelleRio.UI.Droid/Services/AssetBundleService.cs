using System.IO;
using Cirrious.CrossCore.Droid;
using MelleRio.Core;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// The app's assets.
	/// </summary>
	public class AssetBundleService : AbstractAssetBundleService
	{
		private readonly IMvxAndroidGlobals _globals;

		public AssetBundleService(IMvxAndroidGlobals globals)
		{
			_globals = globals;
		}

		public override string PathForAssetWithName(string assetName)
		{
			// This is a URL for loading the asset in a web view. Open takes the bare asset name,
			// not this URL.
			return "file:///android_asset/" + assetName;
		}

		public override Stream Open(string pathName)
		{
			return _globals.ApplicationContext.Assets.Open(pathName);
		}
	}
}
