/*
 * Customer identity and contact details, each a settable string.
 */
namespace Brarito.Rental.Model.Session
{
	public interface IUserInfo
	{
		string CustomerProfileNumber { get; set; }
		string Email { get; set; }
		string PostalCode { get; set; }
		string AccountNumber { get; set; }
	}
}
