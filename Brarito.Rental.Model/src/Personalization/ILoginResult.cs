/*
 * Outcome of a kiosk login: success flag, personalization session, login error code and message.
 */
namespace Brarito.Rental.Model.Personalization
{
	public interface ILoginResult
	{
		IPersonalizationSession PersonalizationSession { get; set; }
		KioskLoginResponseErrors KioskLoginResponseError { get; set; }
		string ErrorMessage { get; set; }
		bool Success { get; set; }
	}
}
