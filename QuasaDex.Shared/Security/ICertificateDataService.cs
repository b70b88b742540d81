/*
 * Contract for getting a certificate by file name, optionally from supplied bytes.
 */
using System.Security.Cryptography.X509Certificates;

namespace QuasaDex.Shared.Security
{
	public interface ICertificateDataService
	{
		X509Certificate CertificateFromCertFile (string fileName, byte[] data = null);
	}
}
