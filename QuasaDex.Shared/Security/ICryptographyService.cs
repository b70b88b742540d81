namespace QuasaDex.Shared.Security
{
	/// <summary>
	/// Provides cryptographic functions.
	/// </summary>
	public interface ICryptographyService
	{
		/// <summary>
		/// Generates a SHA1 hash for a text.
		/// </summary>
		/// <returns>The SHA1 hash.</returns>
		/// <param name="text">Text.</param>
		/// <exception cref="System.ArgumentNullException">text cannot be null</exception>
		string GenerateSHA1Hash(string text);
	}
}
