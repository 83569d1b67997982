/*
 * Sends one AuthenticateRequest with a kiosk id, username, password and an NT authentication
 * switch. It gets back an AuthenticateResponse that adds no members to BaseResponse.
 */
namespace Brarito.Rental.Model.KioskClientService.Authentication
{
    public interface IKioskClientServiceAuthentication
    {
        AuthenticateResponse Authenticate(AuthenticateRequest request);
    }

    public class AuthenticateRequest
    {
        public int KioskId { get; set; }

        public bool UseNTAuthentication { get; set; }

        public string Password { get; set; }

        public string Username { get; set; }
    }

    public class AuthenticateResponse : BaseResponse
    {
    }

    /// <summary>
    /// Outcome of a maintenance user's sign-in, handed to scripts by name.
    /// </summary>
    public enum AuthenticationResponse
    {
        /// <summary>
        /// Success is the first member and so has the value 0, which is also what an unassigned
        /// AuthenticationResponse holds.
        /// </summary>
        Success,
        Failure,
        Error,
        AccountLocked,
        SuccessLightAuth
    }
}
