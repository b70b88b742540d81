/*
 * Declares a login run that reports a boolean on success, or an exception.
 */
using System;

namespace MelleRio.Core
{
	public interface ILoginProcessService
	{
		void DoLoginProcess(Action<bool> onSucceeded, Action<Exception> onFailed);
	}
}
