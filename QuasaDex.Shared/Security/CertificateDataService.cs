/*
 * Loads X.509 certificates and caches them by file name. Once a name is cached, that certificate
 * is returned even when different data is passed. Otherwise the file is read when data is null, or
 * the given bytes are parsed.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace QuasaDex.Shared.Security
{
	public class CertificateDataService : ICertificateDataService
	{
		private IDictionary<string, X509Certificate> _cachedCertificates = new Dictionary<string, X509Certificate>();

		public CertificateDataService ()
		{
		}

		#region ICertificateDataService implementation

		public X509Certificate CertificateFromCertFile (string fileName, byte[] data = null)
		{
			X509Certificate certificate;
			if (_cachedCertificates.TryGetValue(fileName, out certificate))
			{
				return certificate;
			}

			if (data == null)
			{

				certificate = X509Certificate.CreateFromCertFile(fileName);
			} else
			{
				certificate = new X509Certificate(data);
			}

			_cachedCertificates.Add(fileName, certificate);
			return certificate;
		}

		#endregion
	}
}
