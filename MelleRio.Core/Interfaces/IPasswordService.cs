/*
 * Declares awaitable password validation, which hands a PasswordValidationResult to its callback,
 * and password change; failures arrive as exceptions.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MelleRio.Core
{
	public interface IPasswordService
	{
		Task ValidatePassword(string password, Action<PasswordValidationResult> onSucceeded, Action<Exception> onFailed);

		Task ChangePassword(string password, Action onSucceeded, Action<Exception> onFailed);
	}
}
