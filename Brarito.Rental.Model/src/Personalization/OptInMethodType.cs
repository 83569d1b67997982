/*
 * Channel an opt-in came by; e-mail is the only one.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum OptInMethodType
	{
		Email
	}
}
