/*
 * Outcome of an account update. The Brarito+ signup handler branches on Success, and the other
 * fields carry the profile number, phone, temporary password or error details.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Services.Personalization
{
    public class UpdateAccountResult : IUpdateAccountResult
    {
        public bool Success { get; set; }

        public string CustomerProfileNumber { get; set; }

        public string MobilePhoneNumber { get; set; }

        public string TempPassword { get; set; }

        public UpdateAccountResponseErrors UpdateAccountResponseError { get; set; }

        public string ErrorMessage { get; set; }

        public ErrorList RemoteServiceErrors { get; set; }
    }
}
