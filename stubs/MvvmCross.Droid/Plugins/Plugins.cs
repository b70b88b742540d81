// Stand-in for the Droid parts of MvvmCross 3's plugins: the File plugin's store in the app's files folder, and the Network plugin's resource ids.
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.File.Droid
{
	public class Plugin : IMvxPlugin
	{
		public void Load ()
		{
			var filesFolder = Mvx.Resolve<IMvxAndroidGlobals> ().ApplicationContext.FilesDir.AbsolutePath;
			Mvx.RegisterSingleton<IMvxFileStore> (new MvxFileStore (filesFolder));
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.Network.Droid
{
	/// <summary>The plugin's resource ids; the app's Resource.UpdateIdValues sets them to the app's own.</summary>
	public partial class Resource
	{
		public partial class String
		{
			public static int ApplicationName;
			public static int Hello;
		}
	}
}
