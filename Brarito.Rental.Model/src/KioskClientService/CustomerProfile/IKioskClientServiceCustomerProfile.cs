/*
 * Declares the customer login calls. Three overloads each take one kind of credential and report
 * through an ILoginResult callback: an e-mail with a SecureString password, a phone number with a
 * SecureString PIN, or a profile number alone. The general Login takes a whole request object and
 * reports through a RemoteServiceCallback instead.
 */
using System;
using System.Security;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Model.KioskClientService.CustomerProfile
{
    public interface IKioskClientServiceCustomerProfile
    {
        void LoginWithEmail(string emailAddress, SecureString password, Action<ILoginResult> loginResultCallback);

        void LoginWithPhoneNumber(string phoneNumber, SecureString pin, Action<ILoginResult> loginResultCallback);

        void LoginWithCustomerProfileNumber(string customerProfileNumber, Action<ILoginResult> loginResultCallback);

        void Login(ICustomerProfileLoginRequest customerProfileLoginRequest, RemoteServiceCallback completeCallback);
    }

    public interface ICustomerProfileLoginRequest
    {
        string ActivityId { get; set; }

        string EmailAddress { get; set; }

        /// <summary>
        /// A plain string, unlike the SecureString the login overloads take.
        /// </summary>
        string Password { get; set; }

        string PhoneNumber { get; set; }

        bool IsEncrypted { get; set; }

        string Pin { get; set; }

        string CustomerProfileNumber { get; set; }

        string LanguageCode { get; set; }
    }
}
