namespace MelleRio.Core
{
	/// <summary>
	/// A font face with its size in points.
	/// </summary>
	public class Font
	{
		public Font(float size, string name)
		{
			Size = size;
			Name = name;
		}

		public float Size { get; private set; }

		public string Name { get; private set; }
	}
}
