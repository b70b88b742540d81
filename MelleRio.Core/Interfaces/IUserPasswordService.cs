/*
 * Declares one callback-based call that validates and then changes the user's password.
 */
using System;

namespace MelleRio.Core
{
	public interface IUserPasswordService
	{
		void ValidateAndChangeUserPassword(string password, Action onSucceeded, Action<Exception> onFailed);
	}
}
