/*
 * Gives callers the current session through the full ISession contract.
 */
namespace Brarito.Rental.Model.Session
{
	public interface IRentalSessionService
	{
		ISession GetCurrentSession();
	}
}
