/*
 * Chains a server login with a refresh of the user data and reports one combined outcome.
 * onSucceeded receives the deprecation flag from the login, but only after the user refresh also
 * succeeds. A failure at either step goes to onFailed with that step's exception.
 */
using System;

namespace MelleRio.Core
{
    public class LoginProcessService : ILoginProcessService
    {
        private ILoginService _loginService;
        private IUserDataService _userDataService;

        public LoginProcessService(ILoginService loginService, IUserDataService userDataService)
        {
            _loginService = loginService;
            _userDataService = userDataService;
        }

        public void DoLoginProcess(Action<bool> onSucceeded, Action<Exception> onFailed)
        {
            _loginService.DoLogin(
                (isProtocolOrClientVersionDeprecated) =>
                {
                    // The refreshed user passed to this callback is not used. Only the flag
                    // captured from the login callback is passed on.
                    _userDataService.RefreshUser((user) => { 
                        onSucceeded.Invoke(isProtocolOrClientVersionDeprecated);
                    }, (exception) => { 
                        onFailed.Invoke(exception); 
                    });
                }, 
                (exception) => { 
                    onFailed.Invoke(exception); 
                });
        }
    }
}
