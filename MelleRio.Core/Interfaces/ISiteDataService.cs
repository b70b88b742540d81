/*
 * Declares the site list, lookup by site id, plain and callback-based refresh, and Reset.
 */
using System;
using System.Collections.Generic;

namespace MelleRio.Core
{
	public interface ISiteDataService
	{
		IList<Site> Sites { get; }
		Site GetSite(string siteId);

		void RefreshSites();

		System.Threading.Tasks.Task RefreshSites(Action<IList<Site>> onSucceeded, Action<Exception> onFailed);

		void Reset();
	}
}
