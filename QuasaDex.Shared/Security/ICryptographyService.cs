namespace QuasaDex.Shared.Security
{
	/// <summary>
	/// Provides cryptographic functions.
	/// </summary>
	public interface ICryptographyService
	{
		/// <summary>
		/// Generates a SHA1 hash for an object.
		/// </summary>
		/// <returns>The SHA1 hash.</returns>
		/// <param name="obj">Object.</param>
		/// <exception cref="System.ArgumentNullException">obj cannot be null</exception>
		string GenerateSHA1Hash(string obj);
	}
}
