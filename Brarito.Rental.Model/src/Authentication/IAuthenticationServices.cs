using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.Rental.Model.Authentication
{
    /// <summary>
    /// The staff logins of the kiosk: the callback gets the answer of the kiosk client service (or of the
    /// directory when useLdapAuthentication is set).
    /// </summary>
    public interface IAuthenticationServices
    {
        void Authenticate(string storeNumber, string userName, string password, bool useLdapAuthentication, RemoteServiceCallback completeCallback);
    }
}
