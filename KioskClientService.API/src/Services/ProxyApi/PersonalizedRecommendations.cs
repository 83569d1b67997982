/*
 * Defines the personalization login request, which reports whether phone-and-pin or email login
 * details are present, and its response, which starts as a success with status 200.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.ProxyApi
{
    public class PersonalizationLoginRequest
    {
        public long KioskId { get; set; }
        public string ActivityId { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public string Pin { get; set; }

        public bool IsPhoneAndPinLogin
        {
            // The phone must contain a non-space character, while a pin of spaces still counts
            // because only its length is checked. This flag and IsEmailLogin can both be true.
            get { return !string.IsNullOrWhiteSpace(PhoneNumber) && Pin != null && Pin.Length > 0; }
            }
        public bool IsEmailLogin
        {
            get { return !string.IsNullOrWhiteSpace(EmailAddress)  && Password != null && Password.Length > 0; }
        }

    }

    public class PersonalizationLoginResponse : BaseResponse, IMessageScrub
    {
        public LoginResponse LoginResponse { get; set; }

        public PersonalizationLoginResponse() : base(200)
        {
            Success = true;
        }

        public override object Scrub()
        {
            // The whole response is written out as it is, with nothing replaced.
            return this.ToJsonIndented();
        }
    }
}
