/*
 * Ways a customer can identify themselves at login.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum LoginType
	{
		CustomerProfile,
		Email,
		Phone,
		PhoneAndPin
	}
}
