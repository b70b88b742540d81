/*
 * Validates a new password with the password service and changes it only when validation passes,
 * reporting the outcome through the given callbacks.
 */
using System;

namespace MelleRio.Core
{
    public class UserPasswordService : IUserPasswordService
    {
        private IPasswordService _passwordService;

        public UserPasswordService(IPasswordService passwordService)
        {
            _passwordService = passwordService;
        }

        /// <summary>
        /// Both callbacks are invoked without null checks, so callers must pass both.
        /// </summary>
        public void ValidateAndChangeUserPassword(string password, Action onSucceeded, Action<Exception> onFailed)
        {
            _passwordService.ValidatePassword(password, result =>
                {
                    if (result.Valid)
                    {
                        _passwordService.ChangePassword(password, () =>
                            {
                                onSucceeded();
                            }, exception =>
                            {
                                onFailed(exception);
                            });
                    }
                    else
                    {
                        // A rejected password is reported as a PasswordValidationException
                        // carrying the validator's results, and the change request is never sent.
                        onFailed(new PasswordValidationException(result.ValidationResults));
                    }
                }, exception =>
                {
                    onFailed(exception);
                });
        }
    }
}
