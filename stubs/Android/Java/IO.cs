// Part of the plain stand-in for the Android host (Mono.Android): Java.IO.File over the real file system, and its exceptions.
using System.IO;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string _path;

		public File(string pathname)
		{
			_path = pathname;
		}

		public string AbsolutePath
		{
			// Path.GetFullPath resolves . and .. segments, which Java's getAbsolutePath leaves in
			// place.
			get { return System.IO.Path.GetFullPath(_path); }
		}

		public string Name
		{
			get { return System.IO.Path.GetFileName(_path.TrimEnd('/')); }
		}

		public string Parent
		{
			get { return System.IO.Path.GetDirectoryName(AbsolutePath); }
		}

		public bool Exists()
		{
			return System.IO.File.Exists(_path) || Directory.Exists(_path);
		}

		public bool Delete()
		{
			if (System.IO.File.Exists(_path)) {
				System.IO.File.Delete(_path);
				return true;
			}
			if (Directory.Exists(_path) && Directory.GetFileSystemEntries(_path).Length == 0) {
				Directory.Delete(_path);
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			return _path;
		}
	}

	public class IOException : Java.Lang.Exception
	{
		public IOException(string message) : base(message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException(string message) : base(message) { }
	}
}
