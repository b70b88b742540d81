/*
 * Wraps the path of a local image file, with equality by that path.
 */
namespace MelleRio.Core
{
	/// <summary>
	/// An image stored in a local file.
	/// </summary>
	public class Image
	{
		public Image ()
		{
		}

		public Image (string fileUrl)
		{
			FileUrl = fileUrl;
		}

		public string FileUrl { get; set; }

		public override bool Equals (object other)
		{
			if (ReferenceEquals (this, other)) {
				return true;
			}
			Image otherImage = other as Image;
			// Equal only if both paths are non-null and are the same string under ordinal
			// comparison.
			return otherImage != null && FileUrl != null && FileUrl.Equals (otherImage.FileUrl);
		}

		public override int GetHashCode ()
		{
			return FileUrl != null ? FileUrl.GetHashCode () : 0;
		}
	}
}
