/*
 * Declares an awaitable fetch whose callback receives a Provider or an exception.
 */
using System;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface IProviderService
	{
		Task GetProvider (Action<Provider> onSucceeded, Action<Exception> onFailed);
	}
}
