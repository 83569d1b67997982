/*
 * Error codes of a kiosk login as ILoginResult reports them; None is the zero value, so a field
 * that was never set reads as None.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum KioskLoginResponseErrors
	{
		None,
		AccountCreationIncomplete,
		ContactlessSwipeCancelledOrFailed,
		DataMatchFailed,
		EmailAddressNotFound,
		GooglePayNotSupportedError,
		KLI0001,
		KLI0002,
		KLI0003,
		KLI0004,
		KLI0005,
		KioskLoginResponseErrors_ReplacementForErrorsNumErrorCode,
		KioskLoginResponseErrors_ReplacementForErrorsTextErrorCode,
		LoyaltyIsDown,
		NoPassFound,
		PerksPassCardReadError,
		PresentationError,
		RQC0006,
		RQP0005,
		ReadError,
		ServiceError
	}
}
