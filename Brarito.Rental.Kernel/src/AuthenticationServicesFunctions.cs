/*
 * Runs a user sign-in from a script and hands the outcome back to a Lua callback. The call returns
 * at once if either the authentication service or the callback service is missing, and in that
 * case the callback is never invoked.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Lua;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Authentication;

namespace Brarito.Rental.Kernel
{
    public static class AuthenticationServicesFunctions
    {
        [KernelFunction(Name = "kernel.authsvcs_authenticateuser")]
        internal static void AuthenticateUser(string storeNumber, string userName, string password, bool useLdapAuthentication, LuaFunction authenticationCallback)
        {
            var authenticationService = ServiceLocator.Instance.GetService<IAuthenticationServices>();
            if (authenticationService is null) { return; }

            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if (callbackService is null) { return; }

            // The result is not passed to the Lua function directly. The delegate converts it to a
            // single table and enqueues a callback entry, so the callback service decides when the
            // script function runs.
            authenticationService.Authenticate(storeNumber, userName, password, useLdapAuthentication, delegate (IRemoteServiceResult r)
            {
                callbackService.EnqueueCallback(new ResultCallbackEntry
                {
                    Function = authenticationCallback,
                    Parameters = new LuaTable[]
                    {
                        r.AsTable()
                    }
                });
            });
        }
    }
}
