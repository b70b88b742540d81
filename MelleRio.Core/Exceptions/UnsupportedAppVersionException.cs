using System;

namespace MelleRio.Core
{
	/// <summary>
	/// Exception, which is thrown if the server does not support this app version anymore.
	/// </summary>
	public class UnsupportedAppVersionException : Exception
	{
		/// <summary>
		/// LoginService passes the protocol version and client id the request was sent with.
		/// </summary>
		public UnsupportedAppVersionException(string protocolVersion, string clientId)
			: base("Unsupported app version: protocol " + protocolVersion + ", client " + clientId)
		{
		}
	}
}
