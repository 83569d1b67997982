/*
 * Confirmation states as IEmailConfirmResult and IMarketingServices report them; None, the zero
 * value, is what an unset field holds.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum ConfirmationStatus
	{
		None,
		AlreadyRequested,
		Confirmed,
		DoNotShow,
		Existing,
		New,

		NotChecked,
		NotVisited,
		PendingConfirmation,
		Request,
		RequestSMSOnly,
		Suppressed,
		Unconfirmed,
		Unknown,

		// The cart's marketing opt-in answer (OptInConfirmationStatus)
		No,
		NotConfirmed,
		YES
	}
}
