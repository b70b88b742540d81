// Stand-in for MvvmCross 3's File plugin (Cirrious.MvvmCross.Plugins.File): real files under the app's own folder.
using System;
using System.IO;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.File
{
	public interface IMvxFileStore
	{
		bool TryReadTextFile (string path, out string contents);

		void WriteFile (string path, string contents);

		void WriteFile (string path, Action<Stream> writeMethod);

		void EnsureFolderExists (string folderPath);

		void DeleteFile (string path);

		string NativePath (string path);
	}

	/// <summary>Relative paths live under the root folder given by the platform (the app's files folder on Android).</summary>
	public class MvxFileStore : IMvxFileStore
	{
		readonly string _rootFolder;

		public MvxFileStore (string rootFolder)
		{
			_rootFolder = rootFolder;
		}

		public string NativePath (string path)
		{
			return Path.Combine (_rootFolder, path);
		}

		public bool TryReadTextFile (string path, out string contents)
		{
			var fullPath = NativePath (path);
			contents = System.IO.File.Exists (fullPath) ? System.IO.File.ReadAllText (fullPath) : null;
			return contents != null;
		}

		public void WriteFile (string path, string contents)
		{
			WriteFile (path, stream => {
				using (var writer = new StreamWriter (stream))
					writer.Write (contents);
			});
		}

		public void WriteFile (string path, Action<Stream> writeMethod)
		{
			var fullPath = NativePath (path);
			Directory.CreateDirectory (Path.GetDirectoryName (fullPath));
			using (var stream = new FileStream (fullPath, FileMode.Create, FileAccess.Write))
				writeMethod (stream);
		}

		public void EnsureFolderExists (string folderPath)
		{
			Directory.CreateDirectory (NativePath (folderPath));
		}

		public void DeleteFile (string path)
		{
			var fullPath = NativePath (path);
			if (System.IO.File.Exists (fullPath))
				System.IO.File.Delete (fullPath);
		}
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader ();

		public void EnsureLoaded ()
		{
			Mvx.Resolve<IMvxPluginManager> ().EnsurePlatformAdaptionLoaded<PluginLoader> ();
		}
	}
}
