/*
 * Result of a kiosk login, carrying the personalization session along with an error code and
 * message on top of the BaseResponse fields.
 */
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Services.Personalization
{
    public class LoginResult
        : Brarito.Rental.Model.BaseResponse,
                ILoginResult
    {
        public IPersonalizationSession PersonalizationSession { get; set; }
        public KioskLoginResponseErrors KioskLoginResponseError { get; set; }
        public string ErrorMessage { get; set; }
    }
}
