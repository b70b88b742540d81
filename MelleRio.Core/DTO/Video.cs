using System;

namespace MelleRio.Core
{
	/// <summary>
	/// A video clip stored in a local file.
	/// </summary>
	public class Video
	{
		public Video (string fileUrl)
		{
			// new Uri throws if fileUrl is not an absolute URI. DownloadService passes the native
			// file path here.
			FileUrl = new Uri (fileUrl);
		}

		public Uri FileUrl { get; private set; }
	}
}
