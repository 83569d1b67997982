/*
 * Error codes of an account update; None is the zero default.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum UpdateAccountResponseErrors
	{
		None,
		ExceptionInServerRequest,
		InvalidLoyaltyId,
		Junk,
		Null,
		OtherAccountUpdateError,
		StandAlone
	}
}
