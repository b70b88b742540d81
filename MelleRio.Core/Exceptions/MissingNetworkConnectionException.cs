using System;

namespace MelleRio.Core
{
	/// <summary>
	/// Exception, which is thrown if there is no network connection to the internet or the server.
	/// </summary>
	public class MissingNetworkConnectionException : Exception
	{
		/// <summary>
		/// Shown services throw this both when the internet is down and when the server itself is
		/// unreachable.
		/// </summary>
		public MissingNetworkConnectionException() : base("No network connection")
		{
		}
	}
}
