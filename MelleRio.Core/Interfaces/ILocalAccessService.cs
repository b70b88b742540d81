/*
 * Declares a local-and-allowed check for a URL, and ignoring that URL's unavailable local
 * connection.
 */
using System;

namespace MelleRio.Core
{
	public interface ILocalAccessService
	{
		bool IsUrlInLocalNetworkAndAllowed(Uri url);

		void IgnoreUnavailableLocalConnection(Uri url);
	}
}
