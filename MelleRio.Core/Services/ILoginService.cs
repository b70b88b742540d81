/*
 * Declares an awaitable login that reports a boolean or an exception through callbacks.
 */
using System;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	public interface ILoginService
	{
		Task DoLogin(Action<bool> onSucceeded, Action<Exception> onFailed);
	}
}
