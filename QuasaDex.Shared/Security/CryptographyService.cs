/*
 * Hashes text as UTF-8 bytes with SHA-1 and returns a 40-character lowercase hex string with two
 * digits per byte; for example, byte 0xAB becomes "ab".
 */
using System.Text;
using System.Security.Cryptography;


namespace QuasaDex.Shared.Security
{
	public class CryptographyService : ICryptographyService
	{
		public CryptographyService ()
		{
		}

		#region ICryptographyService implementation

		public string GenerateSHA1Hash (string text)
		{
			var sha1 = SHA1.Create();
			var encoder = new UTF8Encoding();
			var inputBytes = encoder.GetBytes(text);
			var hash = sha1.ComputeHash(inputBytes);

			var sb = new StringBuilder();
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("X2").ToLower());
			}

			return sb.ToString();
		}

		#endregion
	}
}
