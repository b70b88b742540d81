/*
 * Contract for registering one X509Certificate with the service.
 */
using System.Security.Cryptography.X509Certificates;

namespace QuasaDex.Shared
{
	public interface ISelfSignedCertificateService
	{
		void RegisterSelfSignedCertificate(X509Certificate certificate);
	}
}
