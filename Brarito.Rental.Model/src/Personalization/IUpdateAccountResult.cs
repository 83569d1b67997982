/*
 * Result handed to the UpdateAccount callback: success, the account's profile number and phone, a
 * temporary password, and local and remote errors.
 */
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Model.Personalization
{
	public interface IUpdateAccountResult
	{
		bool Success { get; set; }
		string CustomerProfileNumber { get; set; }
		string MobilePhoneNumber { get; set; }
		string TempPassword { get; set; }
		UpdateAccountResponseErrors UpdateAccountResponseError { get; set; }
		string ErrorMessage { get; set; }
		ErrorList RemoteServiceErrors { get; set; }
	}
}
