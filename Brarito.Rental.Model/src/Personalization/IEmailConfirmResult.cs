using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Model.Personalization
{
	/// <summary>
	/// The answer to an e-mail confirmation request, with the account it found.
	/// </summary>
	public interface IEmailConfirmResult
	{
		bool Success { get; set; }
		ErrorList Errors { get; set; }
		string CustomerProfileNumber { get; set; }
		string MobilePhoneNumber { get; set; }
		bool PromptForPerks { get; set; }
		bool PromptForEarlyId { get; set; }
		bool TextClubEnabled { get; set; }
		bool? EmailVerified { get; set; }
		ConfirmationStatus ConfirmationStatus { get; set; }
	}

	public delegate void SendEmailConfirmCallback(IEmailConfirmResult result);
}
