/*
 * Replaces the process-wide TLS server certificate check. Certificates that pass normal validation
 * are accepted. Certificates whose only error is the chain are also accepted when a registered
 * certificate matches their issuer name and verifies as their chain root. Building an instance
 * installs the callback, so a later instance replaces it. The list is read on every check, so
 * certificates registered afterwards still count.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

namespace QuasaDex.Shared
{
	public class SelfSignedCertificateService : ISelfSignedCertificateService
	{
		private IList<X509Certificate> _certificates = new List<X509Certificate>();

		public SelfSignedCertificateService ()
		{
			ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;
		}

		public void RegisterSelfSignedCertificate(X509Certificate certificate)
		{
			_certificates.Add(certificate);
		}

		private bool RemoteCertificateValidationCallback(
			object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
			{
				return true;
			}

			// a registered issuer stands in for an unknown root only; it does not make up for a wrong host name
			if (certificate == null || sslPolicyErrors != SslPolicyErrors.RemoteCertificateChainErrors)
			{
				return false;
			}

			foreach (var cert in _certificates)
			{
				if (certificate.Issuer == cert.Subject && IsIssuedBy(certificate, cert))
				{
					return true;
				}
			}

			return false;
		}

		private static bool IsIssuedBy(X509Certificate certificate, X509Certificate issuer)
		{
			var trustedIssuer = new X509Certificate2(issuer);
			var customChain = new X509Chain();
			customChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			customChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
			customChain.ChainPolicy.ExtraStore.Add(trustedIssuer);

			// Build still returns false for chain problems other than an unknown root, which the
			// flags allow.
			if (!customChain.Build(new X509Certificate2(certificate)))
			{
				return false;
			}

			var root = customChain.ChainElements[customChain.ChainElements.Count - 1].Certificate;
			// Requiring the chain to end at the registered certificate means a matching issuer
			// name alone is not enough.
			return root.Thumbprint == trustedIssuer.Thumbprint;
		}
	}
}
