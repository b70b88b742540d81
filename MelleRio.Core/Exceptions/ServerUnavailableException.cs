/*
 * Exception type that always carries the fixed message that the server was not available.
 */
using System;

namespace MelleRio.Core
{
	public class ServerUnavailableException : Exception
	{
		public ServerUnavailableException () : base("The Server was not available.")
		{			
		}
	}
}
