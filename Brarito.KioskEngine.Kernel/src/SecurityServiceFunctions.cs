/*
 * Forwards user account script functions to ISecurityService, looked up on each call. Every
 * function returns false when no security service is registered.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;


namespace Brarito.KioskEngine.Kernel
{
    internal static class SecurityServiceFunctions
    {
        [KernelFunction(Name = "kernel.securitycreateuser")]
        internal static bool CreateUser(string userName, string password, int numberOfDaysToExpire)
        {
            ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
            // && short-circuits, so the service is called only when it is registered. A false
            // result therefore means either that no service exists or that the service refused the
            // request.
            return service != null && service.CreateUser(userName, password, numberOfDaysToExpire);
        }

        [KernelFunction(Name = "kernel.securityauthenticate")]
        internal static bool Authenticate(string userName, string password)
        {
            ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
            return service != null && service.Authenticate(userName, password);
        }

        [KernelFunction(Name = "kernel.securityremoveuser")]
        internal static bool RemoveUser(string userName)
        {
            ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
            return service != null && service.RemoveUser(userName);
        }

        [KernelFunction(Name = "kernel.securityuserexists")]
        internal static bool UserExists(string userName)
        {
            ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
            if (service == null)
                return false;
            bool isAccountLocked;
            // The service reports the lock state through an out parameter. This function discards
            // it and returns only whether the user exists.
            return service.UserExists(userName, out isAccountLocked);
        }

        [KernelFunction(Name = "kernel.securityisaccountlocked")]
        internal static bool IsAccountLocked(string userName)
        {
            ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
            if (service == null)
                return false;
            bool isAccountLocked;
            // This is the reverse of UserExists: the existence result is ignored and only the lock
            // flag is returned. For an unknown user, the result is whatever the service writes to
            // the out parameter.
            service.UserExists(userName, out isAccountLocked);
            return isAccountLocked;
        }

        [KernelFunction(Name = "kernel.securityuserslideexpirydate")]
        internal static bool SlideExpirationDate(string userName, int numberOfDays)
        {
            ISecurityService service = ServiceLocator.Instance.GetService<ISecurityService>();
            // numberOfDays is passed through unchanged, so its sign and range are left to the
            // service.
            return service != null && service.SlideExpirationDate(userName, numberOfDays);
        }
    }
}
