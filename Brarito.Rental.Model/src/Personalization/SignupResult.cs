/*
 * How the customer left one sign-up screen.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum SignupResult
	{
		Accepted,
		Canceled,
		Ignored,
		Timeout
	}
}
