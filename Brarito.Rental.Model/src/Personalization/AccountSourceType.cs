/*
 * Where an account update came from; NonEarlyId is the default source of UpdateAccount.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum AccountSourceType
	{
		BraritoPlus,
		MozuEmailConfirmation,
		NonEarlyId,
		Service,
		Starz,
		ThePass
	}
}
